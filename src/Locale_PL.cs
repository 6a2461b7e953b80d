/*
 * Builds the Polish string table for the game. Each entry maps a fixed lookup key, usually English
 * text or a prefixed identifier, to the Polish text shown to the player. The constructor first
 * sets the language and translator credit on the inherited members. It then fills a local
 * dictionary entry by entry and only at the end hands the finished table to the inherited
 * keyValuePairs member. Two entries read the current key bindings from PlayerSettings while they
 * are built, so this class must be constructed after that settings object can be reached.
 */
using System.Collections.Generic;

/// <summary>
/// Polish locale. The translator, language and keyValuePairs members it assigns are not declared
/// here, so they come from Locale_Base. This class only supplies data for them.
/// </summary>
public class Locale_PL : Locale_Base
{
    /// <summary>
    /// All work happens in the constructor. Each new instance builds a fresh dictionary of well
    /// over a thousand entries, so constructing it repeatedly repeats that whole cost. If any Add
    /// call throws, construction fails and keyValuePairs is never assigned for this instance.
    /// </summary>
    public Locale_PL()
    {
        // Credit string for the translation, stored apart from the table. The key "txt-translator"
        // further down holds only the Polish label "Tłumacz: ", not this value.
        translator = "Chat GPT 3.5";
        // Marks this table as the Polish one through the GameLanguages enum. This is independent
        // of the dictionary contents.
        language = GameLanguages.PL;
        // Built as a local and assigned only after the last Add, so the inherited member never
        // holds a half-filled table. The parameterless Dictionary uses the default string
        // comparer, which is ordinal and case-sensitive, so "Axis" and "axis" would be different
        // keys. Add throws ArgumentException if a key is already present, which makes key
        // uniqueness a hard rule for the whole file. Two entries may share the same value.
        Dictionary<string, string> tmp = new Dictionary<string, string>();

// $$lc_start
tmp.Add("", "");
// Ideology names. The keys are plain English words with spaces and capitals kept exactly. A lookup
// must match that spelling character for character.
tmp.Add("Democracy", "Demokracja");
tmp.Add("National Socialism", "Narodowy socjalizm");
tmp.Add("Fascism", "Faszyzm");
tmp.Add("Communism", "Komunizm");
// "Null" maps to itself. It is still a real entry, so deleting it changes whether the key exists,
// not what text it yields.
tmp.Add("Null", "Null");
tmp.Add("None", "Brak");
tmp.Add("Both", "Obie");
// Side and alliance names. "Neutral" is singular while the three faction keys above it are plural
// nouns.
tmp.Add("Axis", "Oś");
tmp.Add("Allies", "Sojusznicy");
tmp.Add("Communists", "Komuniści");
tmp.Add("Neutral", "Neutralny");
// Season and biome names. "Winter" here is a separate key from any "txt-" or "tggl-" key that
// mentions winter later in the table.
tmp.Add("Summer", "Lato");
tmp.Add("Winter", "Zima");
tmp.Add("Desert", "Pustynia");
// Short unit category names. "AA" is an abbreviation key but expands to a full Polish word in the
// value.
tmp.Add("Infantry", "Piechota");
tmp.Add("Tank", "Czołg");
tmp.Add("Artillery", "Artyleria");
tmp.Add("AA", "Przeciwlotniczy");
tmp.Add("Plane", "Samolot");
tmp.Add("Boat", "Statek");
// Filter keys are single camel-case tokens with no space after "Filter", unlike the spaced keys
// elsewhere. "FilterCAS" is shown as light bombers and "FilterBomber" as heavy bombers, matching
// the "oob-light bombers" and "oob-heavy bombers" texts further down.
tmp.Add("FilterInfantry", "Filtr piechoty");
tmp.Add("FilterTank", "Filtr czołgów");
tmp.Add("FilterArtillery", "Filtr artylerii");
tmp.Add("FilterAntitank", "Filtr przeciwczołgowy");
tmp.Add("FilterAA", "Filtr przeciwlotniczy");
tmp.Add("FilterFighter", "Filtr myśliwców");
tmp.Add("FilterCAS", "Filtr lekkich bombowców");
tmp.Add("FilterBomber", "Filtr ciężkich bombowców");
tmp.Add("FilterBoat", "Filtr statków");
tmp.Add("FilterBuilding", "Filtr budynków");
// Country names, keyed by English name. Historical labels such as "Nazi Germany" and "British Raj"
// are keys in their own right. More country keys are added much later, for example "Communist
// China", so search the whole file before adding one to avoid a duplicate-key exception.
tmp.Add("Nazi Germany", "Niemcy");
tmp.Add("Soviet Union", "Związek Radziecki");
tmp.Add("USA", "USA");
tmp.Add("Croatia", "Chorwacja");
tmp.Add("France", "Francja");
tmp.Add("Poland", "Polska");
tmp.Add("Greece", "Grecja");
tmp.Add("Finland", "Finlandia");
tmp.Add("Romania", "Rumunia");
tmp.Add("Bulgaria", "Bułgaria");
tmp.Add("Hungary", "Węgry");
tmp.Add("Iceland", "Islandia");
tmp.Add("Italy", "Włochy");
tmp.Add("Australia", "Australia");
// "Canada" and "Australia" sit in the same block as European countries. The order of Add calls has
// no effect on lookups; only the key text matters.
tmp.Add("Canada", "Kanada");
tmp.Add("Great Britain", "Wielka Brytania");
tmp.Add("Yugoslavia", "Jugosławia");
tmp.Add("Belgium", "Belgia");
tmp.Add("Netherlands", "Holandia");
tmp.Add("Luxembourg", "Luksemburg");
tmp.Add("Switzerland", "Szwajcaria");
tmp.Add("Sweden", "Szwecja");
tmp.Add("Japan", "Japonia");
tmp.Add("Norway", "Norwegia");
tmp.Add("Spain", "Hiszpania");
tmp.Add("Spanish Republic", "Republika Hiszpańska");
tmp.Add("Denmark", "Dania");
tmp.Add("Turkey", "Turcja");
tmp.Add("China", "Chiny");
tmp.Add("Slovakia", "Słowacja");
tmp.Add("New Zealand", "Nowa Zelandia");
// Multi-word keys such as "British Raj" and "Vichy France" keep their internal space. A key built
// without it would not be found.
tmp.Add("British Raj", "Brytyjska Indie");
tmp.Add("Vichy France", "Francja Vichy");
tmp.Add("Mongolia", "Mongolia");
tmp.Add("Thailand", "Tajlandia");
tmp.Add("Portugal", "Portugalia");
tmp.Add("Ireland", "Irlandia");
tmp.Add("Philippines", "Filipiny");
tmp.Add("Iran", "Iran");
tmp.Add("Iraq", "Irak");
tmp.Add("Saudi Arabia", "Arabia Saudyjska");
tmp.Add("Brazil", "Brazylia");
tmp.Add("Afghanistan", "Afganistan");
tmp.Add("Latvia", "Łotwa");
tmp.Add("Lithuania", "Litwa");
tmp.Add("Estonia", "Estonia");
tmp.Add("Manchukuo", "Mancziukuo");
// "txt-axis side" and "Axis" carry the same Polish text under different keys. Values may repeat
// freely because only keys must be unique.
tmp.Add("txt-axis side", "Oś");
tmp.Add("txt-allies side", "Sojusznicy");
// Keys ending in ".sav" pair a scenario file name with its display title, and the value drops the
// extension. The extension, capitals, spacing and the leading underscore of "_Tutorial.sav" are
// all part of the key.
tmp.Add("_Tutorial.sav", "Samouczek");
tmp.Add("Afrikakorps 1942.sav", "Afrikakorps 1942");
tmp.Add("Battle of Anzio.sav", "Bitwa o Anzio");
tmp.Add("Battle of France 1940.sav", "Bitwa o Francję 1940");
tmp.Add("Battle of the Bulge.sav", "Bitwa w Ardenach");
tmp.Add("Berlin 1945.sav", "Berlin 1945");
tmp.Add("Continuation War 1941.sav", "Wojna Kontynuacyjna 1941");
tmp.Add("Continuation War 1944.sav", "Wojna Kontynuacyjna 1944");
tmp.Add("Crimea 1941.sav", "Krym 1941");
tmp.Add("Crimea 1944.sav", "Krym 1944");
// The year variants of one theatre are separate keys, three here for the eastern front. A new year
// needs its own Add, not an edit to an existing key.
tmp.Add("Eastern front 1941.sav", "Front Wschodni 1941");
tmp.Add("Eastern front 1943.sav", "Front Wschodni 1943");
tmp.Add("Eastern front 1944.sav", "Front Wschodni 1944");
tmp.Add("End of the War 1944.sav", "Koniec Wojny 1944");
tmp.Add("Europe 1939.sav", "Europa 1939");
tmp.Add("Europe 1941.sav", "Europa 1941");
tmp.Add("Europe 1942.sav", "Europa 1942");
tmp.Add("Europe 1943.sav", "Europa 1943");
tmp.Add("Europe 1944.sav", "Europa 1944");
tmp.Add("Greece 1941.sav", "Grecja 1941");
tmp.Add("Hungary 1944.sav", "Węgry 1944");
tmp.Add("Italy 1943.sav", "Włochy 1943");
tmp.Add("Japan 1945.sav", "Japonia 1945");
tmp.Add("North Africa 1942.sav", "Północna Afryka 1942");
tmp.Add("Operation Overlord 1944.sav", "Operacja Overlord 1944");
// Six Pacific keys, one for each year from 1937 to 1945 except 1938 and 1939, with the same Polish
// prefix and the year copied over unchanged.
tmp.Add("Pacific 1937.sav", "Pacyfik 1937");
tmp.Add("Pacific 1941.sav", "Pacyfik 1941");
tmp.Add("Pacific 1942.sav", "Pacyfik 1942");
tmp.Add("Pacific 1943.sav", "Pacyfik 1943");
tmp.Add("Pacific 1944.sav", "Pacyfik 1944");
tmp.Add("Pacific 1945.sav", "Pacyfik 1945");
tmp.Add("Poland 1939.sav", "Polska 1939");
tmp.Add("Poland 1945.sav", "Polska 1945");
tmp.Add("Spanish Civil War.sav", "Hiszpańska Wojna Domowa");
tmp.Add("Stalingrad 1942.sav", "Stalingrad 1942");
tmp.Add("Stalingrad 1943.sav", "Stalingrad 1943");
// "Winter War 1939.sav" is distinct from "Winter War.sav" further down. The two also differ in
// Polish word order, "Zimowa Wojna" here and "Wojna Zimowa" there, since each value is written
// independently.
tmp.Add("Winter War 1939.sav", "Zimowa Wojna 1939");
// Compact file names such as "Imphal44.sav" map to spaced titles. The key must stay compact, and
// only the value is reformatted.
tmp.Add("Imphal44.sav", "Imphal 1944");
tmp.Add("Operation Compass.sav", "Operacja Compass");
tmp.Add("Operation Weserubung.sav", "Operacja Weserübung");
tmp.Add("Operation Battleaxe.sav", "Operacja Battleaxe");
tmp.Add("Operation Crusader.sav", "Operacja Crusader");
tmp.Add("Operation Sonnenblume.sav", "Operacja Sonnenblume");
// Operation and battle titles keep proper names, sometimes adjusted to Polish inflection. The
// value is free text with no format that code here depends on.
tmp.Add("Battle of Tripoli.sav", "Bitwa o Trypolis");
tmp.Add("El Alamein 2.sav", "El Alamein 2");
tmp.Add("Rommel's offensive.sav", "Ofensywa Rommla");
tmp.Add("Battle of Kasserine Pass.sav", "Bitwa o Przełęcz Kasserine");
tmp.Add("Operation Husky.sav", "Operacja Husky");
tmp.Add("Battle of Montecassino.sav", "Bitwa o Monte Cassino");
tmp.Add("Operation Grapeshot.sav", "Operacja Grapeshot");
tmp.Add("Falaise Pocket.sav", "Kieszeń Falaise");
tmp.Add("Operation Market Garden.sav", "Operacja Market Garden");
tmp.Add("Battle of Berlin.sav", "Bitwa o Berlin");
// Most operation code names keep their original form, but this one is translated into a Polish
// phrase. Each title is chosen per entry, not by a rule.
tmp.Add("Operation Unthinkable.sav", "Operacja Nie do Pomyślenia");
tmp.Add("Battle of Khalkhin Gol.sav", "Bitwa pod Chałchin-Goł");
tmp.Add("Philippines campaign.sav", "Kampania Filipińska");
tmp.Add("Battle of Guadalcanal.sav", "Bitwa o Guadalcanal");
tmp.Add("Battle of Midway.sav", "Bitwa pod Midway");
tmp.Add("Battle of the Coral Sea.sav", "Bitwa pod Morzem Koralowym");
tmp.Add("Bougainville campaign.sav", "Kampania na Bougainville");
tmp.Add("New Britain campaign.sav", "Kampania na Nowej Brytanii");
tmp.Add("New Georgia campaign.sav", "Kampania na Nowej Georgii");
tmp.Add("Battle of Saipan.sav", "Bitwa o Saipan");
// North and south variants are separate keys and differ only by the trailing word before ".sav".
tmp.Add("Philippines campaign north.sav", "Kampania Filipińska Północna");
tmp.Add("Philippines campaign south.sav", "Kampania Filipińska Południowa");
tmp.Add("Battle of Iwo Jima.sav", "Bitwa o Iwo Jimę");
tmp.Add("Battle of Okinawa.sav", "Bitwa o Okinawę");
tmp.Add("Defense of the Philippines.sav", "Obrona Filipin");
// A series of campaign scenario titles begins here. These keys are sentence-style file names with
// lowercase words such as "low countries" kept as spelled.
tmp.Add("Campaign of Poland.sav", "Kampania w Polsce");
tmp.Add("Campaign of the low countries.sav", "Kampania w Niderlandach");
tmp.Add("Campaign of France.sav", "Kampania we Francji");
tmp.Add("Operation Sea Lion north.sav", "Operacja Lew Morski Północ");
tmp.Add("Operation Sea Lion south.sav", "Operacja Lew Morski Południe");
tmp.Add("Operation Barbarossa north.sav", "Operacja Barbarossa Północ");
tmp.Add("Operation Barbarossa south.sav", "Operacja Barbarossa Południe");
tmp.Add("Operation Silver Fox.sav", "Operacja Srebrna Lisa");
tmp.Add("Battle of Greece.sav", "Bitwa o Grecję");
tmp.Add("Invasion of Yugoslavia.sav", "Inwazja na Jugosławię");
// Short city-and-year file names with no space map to a city name and a two-digit year, for
// example "Kiev41.sav" to "Kijów 41".
tmp.Add("Kiev41.sav", "Kijów 41");
tmp.Add("Leningrad41.sav", "Leningrad 41");
tmp.Add("Minsk41.sav", "Mińsk 41");
tmp.Add("Moscow41.sav", "Moskwa 41");
tmp.Add("Sevastopol41.sav", "Sewastopol 41");
tmp.Add("Smolensk41.sav", "Smoleńsk 41");
tmp.Add("Battle of Voronezh 42.sav", "Bitwa pod Woroneżem 42");
tmp.Add("Moscow42.sav", "Moskwa 42");
tmp.Add("Operation Edelweiss.sav", "Operacja Edelweiss");
tmp.Add("Operation Uranus.sav", "Operacja Uranus");
tmp.Add("Stalingrad42.sav", "Stalingrad 42");
tmp.Add("Kharkov43.sav", "Charków 43");
tmp.Add("Kursk43.sav", "Kursk 43");
tmp.Add("Smolensk43.sav", "Smoleńsk 43");
tmp.Add("Defense of Sicily.sav", "Obrona Sycylii");
// These titles keep the English word "Pocket" after a Polish place name. The value is stored
// exactly as written.
tmp.Add("Courland Pocket.sav", "Kuronia Pocket");
tmp.Add("Korsun Pocket.sav", "Korsuń Pocket");
tmp.Add("Operation Bagration.sav", "Operacja Bagration");
tmp.Add("Operation Doppelkopf.sav", "Operacja Doppelkopf");
tmp.Add("Operation Spring Awakening.sav", "Operacja Spring Awakening");
tmp.Add("Vistula-Oder Offensive.sav", "Ofensywa Wiśla-Odra");
tmp.Add("Defense of Berlin.sav", "Obrona Berlina");
// The last ".sav" key of this block. Plain interface keys with lowercase prefixes follow.
tmp.Add("Winter War.sav", "Wojna Zimowa");
// Interface keys start here. They carry a prefix naming the kind of widget or message, such as
// txt-, btn-, tggl-, inpt-, error-, info- or tooltip-. The prefix is part of the key, so
// "txt-none" and "None" are two separate entries.
tmp.Add("txt-autosave", "Automatyczne zapisywanie");
tmp.Add("txt-autosave multiplayer", "Automatyczne zapisywanie - Wieloosobowe");
// "txt-none" and the earlier "None" both give "Brak" but remain independent entries.
tmp.Add("txt-none", "Brak");
tmp.Add("txt-name", "Nazwa");
tmp.Add("txt-edit mod", "Edytuj Modyfikację");
tmp.Add("txt-country", "Kraj");
tmp.Add("txt-type", "Typ");
tmp.Add("txt-year", "Rok");
// Start and stop year labels for unit availability. The later "txt-availability year" and "txt-end
// availability year" keys are separate entries.
tmp.Add("txt-start year", "Rok Rozpoczęcia Dostępności");
tmp.Add("txt-stop year", "Rok Zakończenia Dostępności");
tmp.Add("txt-plays first", "Zaczyna jako pierwszy");
tmp.Add("txt-AI", "Sztuczna Inteligencja");
// Short volume labels. The "... volume setting" keys further down are different keys with longer
// Polish labels.
tmp.Add("txt-units volume", "Jednostki");
tmp.Add("txt-weather volume", "Pogoda");
tmp.Add("txt-UI volume", "Interfejs Użytkownika");
tmp.Add("txt-musics volume", "Muzyka");
tmp.Add("txt-date", "Data");
tmp.Add("txt-username", "Nazwa Użytkownika");
tmp.Add("txt-nickname", "Pseudonim");
// Button captions. These are short imperatives with no trailing punctuation.
tmp.Add("btn-start", "Start");
tmp.Add("btn-resume", "Wznów");
tmp.Add("btn-copy", "Kopiuj");
tmp.Add("btn-paste", "Wklej");
tmp.Add("btn-add", "Dodaj");
tmp.Add("btn-no", "Nie");
tmp.Add("btn-yes", "Tak");
tmp.Add("btn-back", "Powrót");
tmp.Add("btn-create", "Utwórz");
tmp.Add("btn-remove", "Usuń");
tmp.Add("btn-quit main menu", "Wyjdź do menu głównego");
tmp.Add("btn-quit game", "Wyjdź z gry");
// "tggl-ffa" holds the toggle label and "tooltip-ffa" further down holds its explanation. They
// pair only by the shared suffix the developer chose, not by any rule in this file.
tmp.Add("tggl-ffa", "Dla Wszystkich");
// Error texts are complete sentences ending in a full stop, unlike labels and button captions.
tmp.Add("error-no mod selected", "Musisz wybrać modyfikację, którą chcesz edytować.");
tmp.Add("error-loading map", "Wystąpił błąd podczas wczytywania mapy. Proszę się skontaktować ze mną.");
tmp.Add("error-demo turn limit", "Osiągnąłeś limit tur dozwolony dla wersji demonstracyjnej na tym scenariuszu.");
// Tooltip labels for unit categories. Some repeat words already used by the plain category keys
// above, under different keys.
tmp.Add("tooltip-infantry", "Piechota");
tmp.Add("tooltip-artillery", "Artyleria");
tmp.Add("tooltip-anti tank", "Przeciwpancerna");
tmp.Add("tooltip-anti air", "Przeciwlotnicza");
tmp.Add("tooltip-armoured", "Czołgi i samochody pancerni");
tmp.Add("tooltip-tanks", "Czołgi");
tmp.Add("tooltip-spgs", "Haubice samobieżne");
tmp.Add("tooltip-fighters", "Myśliwce");
tmp.Add("tooltip-strat bombers", "Ciężkie bombowce (strategiczne)");
tmp.Add("tooltip-tac bombers", "Lekkie bombowce (taktyczne)");
tmp.Add("tooltip-ships and subs", "Statki i łodzie podwodne");
tmp.Add("tooltip-buildings", "Budynki");
// Chat-related entries begin here.
tmp.Add("txt-players in chat", "Gracze w czacie");
// The value starts with a space, so it reads as the tail of a sentence after some preceding text.
// Keep that leading space when editing.
tmp.Add("info-chat mention", " wspomniał o tobie w swojej wiadomości.");
tmp.Add("inpt-write message", "Napisz swoją wiadomość...");
tmp.Add("btn-add friend", "Dodaj przyjaciela");
tmp.Add("btn-remove friend", "Usuń przyjaciela");
// A long explanatory sentence. Both periods are part of the stored text.
tmp.Add("info-chat anti spam", "Aby wysyłać linki w czacie, musisz utworzyć konto wieloosobowe. Jest to funkcja antyspamowa.");
// Another fragment with a leading space, like the chat mention above.
tmp.Add("info-friend online", " jest teraz online.");
tmp.Add("info-chat reconnect", "Czat został rozłączony, teraz następuje ponowne połączenie...");
tmp.Add("info-chat disabled", "Wyłączyłeś publiczny czat, czy chcesz go teraz włączyć?");
// Save-file panel texts. Input placeholders end with an ellipsis.
tmp.Add("txt-saves", "Zapisy");
tmp.Add("txt-save files", "Pliki zapisów");
tmp.Add("inpt-enter new save name", "Wprowadź nową nazwę zapisu...");
tmp.Add("btn-load file", "Wczytaj");
tmp.Add("btn-save file", "Zapisz");
tmp.Add("btn-rename file", "Zmień nazwę");
// Demo restriction message, written as a full sentence.
tmp.Add("info-demo no loading", "Nie możesz wczytywać plików zapisów przy użyciu wersji demonstracyjnej.");
// Terrain and tile names keyed by English words. Capitals matter, and "ThinForest" and
// "ThickForest" are single camel-case tokens while "Small harbour" keeps a space.
tmp.Add("Reinforcement tile", "Płytki Wzmocnienia");
tmp.Add("Plain", "Równina");
tmp.Add("Sea", "Morze");
tmp.Add("Lake", "Jezioro");
tmp.Add("River", "Rzeka");
tmp.Add("Road", "Droga");
tmp.Add("Mountain", "Góry");
tmp.Add("Beach", "Plaża");
tmp.Add("Bocage", "Bocage");
tmp.Add("Marsh", "Bagno");
tmp.Add("Hill", "Wzgórze");
tmp.Add("ThinForest", "Cienki Las");
tmp.Add("ThickForest", "Gęsty Las");
// "Fortifications" and the next key, "Trench", are separate keys with the same value.
tmp.Add("Fortifications", "Umocnienia");
tmp.Add("Trench", "Umocnienia");
tmp.Add("City", "Miasto");
tmp.Add("Town", "Miasteczko");
tmp.Add("Village", "Wioska");
tmp.Add("Factory", "Fabryka");
tmp.Add("Refinery", "Rafineria");
tmp.Add("Airport", "Lotnisko");
tmp.Add("Harbour", "Port");
tmp.Add("Small harbour", "Mały port");
tmp.Add("Bridge", "Most");
tmp.Add("Railroad", "Linia kolejowa");
// The last terrain-style key before more interface messages.
tmp.Add("Frozen", "Zamrożone");
// Loading text, ending in an ellipsis.
tmp.Add("txt-loading", "Ładowanie...");
// Error texts that name Steam as a requirement.
tmp.Add("error-steam not connected", "Steam musi być uruchomiony, a komputer musi być podłączony do Internetu.");
// The value contains a menu path written with "->" arrows as plain characters. They have no
// meaning to the code.
tmp.Add("error-private steam profile", "Aby odblokować osiągnięcia związane z czasem gry, musisz: Profil Steam -> Ustawienia prywatności -> Szczegóły gry -> Ustaw na publiczny i odznacz opcję zachowaj prywatność czasu gry");
// Demo banner text, stored in capitals.
tmp.Add("txt-demo", "WERSJA DEMO");
// Ends with a colon and a space, so it reads as a label that is followed by other text.
// "txt-unknown translator" below carries the full phrase on its own.
tmp.Add("txt-translator", "Tłumacz: ");
tmp.Add("txt-unknown translator", "Tłumacz: Nieznany");
// Main menu captions.
tmp.Add("btn-continue", "Kontynuuj");
tmp.Add("btn-play", "Graj");
tmp.Add("btn-editors", "Edytorzy");
tmp.Add("btn-mods", "Modyfikacje");
tmp.Add("btn-settings", "Ustawienia");
tmp.Add("btn-leaderboards", "Tablica wyników");
tmp.Add("btn-manual", "Instrukcja");
tmp.Add("btn-quit", "Wyjdź");
tmp.Add("btn-multiplayer", "Tryb wieloosobowy");
tmp.Add("btn-new campaign", "Nowa kampania");
tmp.Add("btn-standalone scenarios", "Samodzielne scenariusze");
tmp.Add("btn-load save", "Wczytaj zapis");
tmp.Add("btn-map editor", "Edytor map");
tmp.Add("btn-units editor", "Edytor jednostek");
tmp.Add("btn-heroes editor", "Edytor bohaterów");
tmp.Add("btn-tiles editor", "Edytor kafelków");
tmp.Add("btn-countries editor", "Edytor krajów");
// Tooltips for external links and community pages. Only the displayed wording is stored here.
tmp.Add("tooltip-community translation", "Przetłumaczone przez społeczność");
tmp.Add("tooltip-beer support", "Wesprzyj moją pracę i kup mi piwo :)");
tmp.Add("tooltip-BOS information", "Nasza nowa gra jest tutaj! To mieszanka Hex of Steel i zwykłej strzelanki FPS.");
tmp.Add("tooltip-achievements", "Sprawdź swoje osiągnięcia na Steam");
tmp.Add("tooltip-iOS", "Graj w grę na swoim iPhone'u/iPadzie!");
tmp.Add("tooltip-android", "Graj w grę na swoim urządzeniu z systemem Android!");
tmp.Add("tooltip-discord", "Dołącz do społeczności na Discordzie!");
tmp.Add("tooltip-youtube", "Subskrybuj nasz kanał na YouTube!");
tmp.Add("tooltip-facebook", "Strona gry na Facebooku");
tmp.Add("tooltip-reddit", "Strona gry na Reddit");
tmp.Add("tooltip-instagram", "Strona gry na Instagramie");
// Another label ending in ": ", with the trailing space preserved.
tmp.Add("txt-achievements unlocked", "Odblokowane osiągnięcia Steam: ");
// "txt-leaderboards" here and "btn-leaderboards" above are different keys. "btn-leaderboard" in
// the multiplayer block, singular, is a third key.
tmp.Add("txt-leaderboards", "Tablica wyników");
tmp.Add("txt-rankings", "Rankingi");
tmp.Add("txt-rank", "Ranking");
tmp.Add("txt-player", "Gracz");
tmp.Add("txt-value", "wartość");
// Column headings for leaderboard rows.
tmp.Add("txt-kills", "Zabicia");
tmp.Add("txt-lost", "Stracone");
tmp.Add("txt-captured", "Zdobyte");
tmp.Add("txt-turns", "Tury");
tmp.Add("txt-no entries", "Brak wpisów");
// Loading text for mods, ending in an ellipsis like "txt-loading".
tmp.Add("txt-loading mods", "Ładowanie modyfikacji...");
// Campaign browser labels.
tmp.Add("txt-campaign scenarios", "Scenariusze kampanii");
tmp.Add("txt-campaigns", "Kampanie");
tmp.Add("txt-campaign helper", "Czym jest kampania?");
tmp.Add("txt-fronts", "Fronty");
// "Wschodni" and "Zachodni" are bare adjectives, presumably shown next to the "txt-fronts"
// heading.
tmp.Add("txt-eastern front", "Wschodni");
tmp.Add("txt-western front", "Zachodni");
// A single long tooltip sentence. The parenthesised term inside it is part of the value.
tmp.Add("tooltip-campaign helper", "Kampania to seria scenariuszy, które zostały odtworzone historycznie w grze, w której zachowasz jednostki, które kupisz (nazywane jednostkami podstawowymi) z jednego scenariusza do drugiego.");
// Ironman rule labels. The state messages and extra rule lines for this mode are added much later,
// near the end of the table.
tmp.Add("txt-ironman mode", "Tryb Ironman");
tmp.Add("txt-ironman description", "Aby odblokować osiągnięcia lub przesłać najlepszy wynik na listę wyników Steam, tryb Ironman musi być WŁĄCZONY.");
// Rule lines spell states such as "WŁĄCZONA" and "WYŁĄCZONE" in capitals, with Polish gender
// agreement per line.
tmp.Add("txt-iron man FOW", "Mgła wojny - WŁĄCZONA");
tmp.Add("txt-realistic supplies", "Realistyczne zaopatrzenie - WŁĄCZONE");
tmp.Add("txt-infinite ammo fuel", "Nieskończona amunicja i paliwo - WYŁĄCZONE");
tmp.Add("txt-difficulty", "Trudność - Normalna lub wyższa");
tmp.Add("txt-no mods", "Brak modów (Z wyjątkiem graficznych)");
tmp.Add("txt-official scenario", "Scenariusz musi być oficjalny i nieedytowany");
tmp.Add("txt-weather on", "Pogoda - WŁĄCZONA");
// The "\n" sequences are C# escapes that become real line breaks in the stored text. This one
// value therefore spans three lines when displayed.
tmp.Add("txt-scenario setup", "Ustawienia scenariusza (Co najmniej 1 ludzki gracz,\nwszyscy ludzcy gracze muszą być po tej samej stronie,\nmodyfikator dochodu musi odpowiadać domyślnemu poziomowi trudności)");
// Map editor texts begin here.
tmp.Add("txt-maps editor", "Edytor map");
tmp.Add("txt-no selected map", "Brak wybranej mapy");
tmp.Add("txt-selected map", "Wybrana mapa: ");
tmp.Add("inpt-look for map", "Szukaj mapy...");
tmp.Add("inpt-give map name", "Nadaj swojej mapie nazwę...");
tmp.Add("inpt-hex width", "Szerokość w heksach...");
tmp.Add("inpt-hex height", "Wysokość w heksach...");
// The "300x300" figure exists here only as text. Changing it alters what is displayed, not any
// limit in this file.
tmp.Add("txt-max tested size", "Maksymalny przetestowany rozmiar: 300x300");
// Map editor buttons.
tmp.Add("btn-new map", "Nowa mapa");
tmp.Add("btn-edit map", "Edytuj mapę");
tmp.Add("info-map deletion confirmation", "Jesteś pewien, że chcesz usunąć tę mapę?");
// Country editor texts.
tmp.Add("txt-country editor", "Edytor kraju");
tmp.Add("text-country default name", "Domyślna nazwa nowego kraju");
tmp.Add("inpt-enter country name", "Nadaj swojemu krajowi nazwę...");
tmp.Add("btn-create country", "Utwórz nowy kraj");
tmp.Add("info-countries saved", "Wszystkie kraje zostały zapisane.");
// Country editor validation errors.
tmp.Add("error-empty country name", "Nazwa kraju nie może być pusta.");
tmp.Add("error-country already exist", "Już istnieje kraj o tej samej nazwie na liście.");
// Hero editor texts.
tmp.Add("txt-heroes editor", "Edytor bohaterów");
tmp.Add("btn-create hero", "Utwórz nowego bohatera");
tmp.Add("inpt-enter hero name", "Nadaj swojemu bohaterowi nazwę...");
tmp.Add("inpt-search hero", "Szukaj bohatera...");
tmp.Add("info-heroes saved", "Wszystkie bohaterowie zostali zapisani pomyślnie!");
tmp.Add("error-hero already exist", "Już istnieje bohater o tej samej nazwie. Proszę użyć innej nazwy.");
// A two-sentence error kept as one value.
tmp.Add("error-hero issue", "Istnieje jeden lub więcej problemów z konfiguracją twojego bohatera. Proszę dwukrotnie sprawdź swoją konfigurację.");
// Tile statistic labels for the tile editor.
tmp.Add("txt-tile turn money", "Dochód na turę");
tmp.Add("txt-tile turn money occupied", "Dochód na turę (zajęty)");
tmp.Add("txt-tile capture reward", "Nagroda za zdobycie");
tmp.Add("txt-tile damage modifier", "Modyfikator obrażeń");
tmp.Add("txt-tile mp cost", "Koszt punktów ruchu");
tmp.Add("txt-tile manpower", "Wydobycie ludzi");
tmp.Add("txt-tile occupied manpower", "Wydobycie ludzi (zajęty)");
// Tile flag labels such as bridge, railroad and capturable.
tmp.Add("txt-tile is bridge", "To most");
tmp.Add("txt-tile is railroad", "To kolej");
tmp.Add("txt-tile can be captured", "Może być zdobyty");
tmp.Add("txt-tile is reinforcement", "To kafelek wzmocnienia");
tmp.Add("txt-biome filter", "Filtr biomy");
// Tile editor panel texts.
tmp.Add("txt-tiles editor", "Edytor kafelków");
// A count label ending in ": ".
tmp.Add("txt-total tiles", "Łączna liczba kafelków: ");
tmp.Add("txt-map editor filter", "Filtr kategorii edytora map");
tmp.Add("btn-create tile", "Utwórz nowy kafelek");
tmp.Add("inpt-enter tile name", "Nadaj swojemu kafelowi nazwę...");
tmp.Add("inpt-search tile", "Szukaj kafelka...");
tmp.Add("info-tiles saved", "Wszystkie kafelki zostały zapisane pomyślnie!");
// Tile editor errors.
tmp.Add("error-tile already exist", "Kafelek o tej samej nazwie i biomie został już dodany. Proszę zmienić nazwę lub biom.");
tmp.Add("error-tile setup", "Istnieje problem z kafelkiem, który utworzyłeś. Proszę dwukrotnie sprawdź swoje ustawienia.");
tmp.Add("error-tile issue", "Kafelek musi mieć typ i kategorię edytora map. Proszę wybrać jedno i drugie.");
// Unit editor field labels. Several of them name stats that the tooltip help texts further down
// explain.
tmp.Add("txt-units editor", "Edytor Jednostek");
tmp.Add("txt-total units", "Liczba jednostek: ");
tmp.Add("txt-units shown", "Pokaż jednostki: ");
tmp.Add("txt-filter type", "Typ filtra");
tmp.Add("txt-movement sound", "Dźwięk ruchu");
tmp.Add("txt-attack sound", "Dźwięk ataku");
tmp.Add("txt-purchase limit", "Limit zakupu");
tmp.Add("txt-availability year", "Rok dostępności");
tmp.Add("txt-availability month", "Miesiąc dostępności");
tmp.Add("txt-attack range", "Zasięg ataku");
tmp.Add("txt-visibility", "Widoczność");
// Attack and defence stat labels. The "tooltip-... attack help" keys further down give longer
// explanations under different keys.
tmp.Add("txt-soft attack", "Atak lekki");
tmp.Add("txt-hard attack", "Atak ciężki");
tmp.Add("txt-air attack", "Atak powietrzny");
tmp.Add("txt-ammunitions", "Amunicja");
tmp.Add("txt-movement points", "Punkty ruchu");
tmp.Add("txt-fuel", "Paliwo");
tmp.Add("txt-armour", "Pancerz");
tmp.Add("txt-health points", "Punkty zdrowia");
// Labels for override fields. "txt-manpower cost override" is distinct from the later "txt-upkeep
// override" and "txt-AI purchase chance override".
tmp.Add("txt-cost override", "Zastąpienie kosztu");
tmp.Add("txt-manpower cost override", "Zastąpienie kosztu ludności");
tmp.Add("txt-production time", "Czas produkcji (tury)");
tmp.Add("txt-end availability year", "Rok końca dostępności");
tmp.Add("inpt-search unit", "Wyszukaj jednostkę...");
// Unit mechanic toggles. Many values end with a parenthesised unit class, for example "(samoloty)"
// or "(statki)", as part of the text.
tmp.Add("tggl-filter commander", "Dowódca");
tmp.Add("tggl-can carry drop tank", "Może przenosić zbiorniki (samoloty)");
tmp.Add("tggl-can carry bombs", "Może przenosić bomby (samoloty)");
tmp.Add("tggl-can carry torpedo", "Może przenosić torpedy (samoloty)");
tmp.Add("tggl-can carry rockets", "Może przenosić rakiety (samoloty)");
tmp.Add("tggl-can carry atom bomb", "Może przenosić bombę atomową (samoloty)");
tmp.Add("tggl-carrier plane", "Może być startowany z lotniskowca (samoloty)");
tmp.Add("tggl-submarine mechanics", "Mechanika okrętów podwodnych (statki)");
tmp.Add("tggl-flamethrower mechanics", "Mechanika miotaczy ognia");
tmp.Add("tggl-train unit", "Zachowuje się jak pociąg (ruch tylko po torach)");
tmp.Add("tggl-paratrooper", "Może być transportowany powietrznie (spadochroniarze)");
tmp.Add("tggl-recon", "Mechanika rozpoznania");
tmp.Add("tggl-destroyer", "Mechanika niszczycieli (statki)");
tmp.Add("tggl-carrier", "Mechanika lotniskowców (statki)");
tmp.Add("tggl-catapult plane", "Może być startowany z katapulty (samoloty)");
tmp.Add("tggl-has plane catapult", "Może startować samoloty z katapulty (statki)");
tmp.Add("tggl-commander", "Mechanika dowódców / generałów");
tmp.Add("tggl-prototype", "Prototyp");
tmp.Add("tggl-supply unit", "Może zaopatrywać sojuszników");
// "RADAR" is stored in capitals, as it is in the radar tooltip and policy texts.
tmp.Add("tggl-radar", "RADAR");
tmp.Add("tggl-sonar", "Wyposażony w sonar");
tmp.Add("tggl-supply depot", "Magazyn zaopatrzenia");
tmp.Add("tggl-is partisans", "Mechanika partyzantów");
tmp.Add("tggl-missile", "Pocisk rakietowy");
tmp.Add("tggl-launch site", "Wyrzutnia rakietowa");
tmp.Add("tggl-disarm mines", "Może rozbrajać miny");
tmp.Add("tggl-mine", "Mechanika min lądowych / morskich");
tmp.Add("tggl-cavalry", "Mechanika kawalerii");
// The value lists three vessel names separated by slashes.
tmp.Add("tggl-patrol boat", "Łódź patrolowa / Okręt wojenny / Łódź rzeczna");
tmp.Add("tggl-convoy", "Mechanika konwojów");
tmp.Add("tggl-built by engineers", "Może być umieszczone przez inżynierów");
tmp.Add("tggl-coastal battery", "Mechanika baterii nadbrzeżnych");
tmp.Add("tggl-pontoon bridge", "Mechanika mostów pontonowych");
tmp.Add("tggl-engineers", "Mechanika inżynierów");
tmp.Add("tggl-tank obstacle", "Przeszkoda czołgowa");
tmp.Add("tggl-amphibious", "Mechanika desantowa");
tmp.Add("tggl-no capture", "Jednostka nie może zostać zdobyta na polu bitwy");
tmp.Add("tggl-no lend lease", "Jednostka nie może być zakupiona przez innych");
// Unit editor buttons.
tmp.Add("btn-create unit", "Utwórz nową jednostkę");
tmp.Add("btn-add unit", "Dodaj jednostkę");
tmp.Add("btn-copy unit", "Kopiuj jednostkę");
tmp.Add("btn-paste unit", "Wklej jednostkę");
tmp.Add("btn-reset all modifications", "Zresetuj wszystkie zmiany");
tmp.Add("btn-reset selected unit", "Zresetuj wybraną jednostkę");
// Placeholder ending in an ellipsis.
tmp.Add("inpt-enter unit name", "Nadaj jednostce nazwę...");
tmp.Add("info-units saved", "Wszystkie jednostki zostały zapisane pomyślnie!");
// Confirmation question asking whether to discard all changes to base-game units.
tmp.Add("info-confirmation reset units changes", "Czy na pewno chcesz usunąć wszystkie zmiany wprowadzone do jednostek w grze podstawowej?");
// Unit editor validation errors.
tmp.Add("error-unit country", "Wybrany kraj jest nieprawidłowy.");
tmp.Add("error-unit type", "Wybrany typ jest nieprawidłowy.");
tmp.Add("error-unit filtertype", "Wybrany typ filtra jest nieprawidłowy.");
tmp.Add("error-unit already exist", "Jednostka o tej nazwie i kraju już istnieje. Proszę zmienić nazwę lub kraj.");
// Mechanic explanations. Their keys do not always share a suffix with the matching toggle:
// "tooltip-destroyers" and "tooltip-carriers" are plural where the toggles are "tggl-destroyer"
// and "tggl-carrier".
tmp.Add("tooltip-submarines", "Okręty podwodne mają bonus obrażeń przeciwko jednostkom desantowym i mogą zanurzać się pod wodą.");
tmp.Add("tooltip-flamethrower", "Jednostka wyposażona w miotacz ognia ignoruje karę za okopywanie się przed innymi jednostkami.");
tmp.Add("tooltip-recon", "Jednostki rozpoznawcze mogą poruszać się dwukrotnie podczas tury i dają bonus obrażeń sojusznikom wokół siebie.");
tmp.Add("tooltip-destroyers", "Niszczyciele mogą układać miny morskie, rozbrajać miny morskie i mają bonusowe obrażenia przeciwko okrętom podwodnym.");
tmp.Add("tooltip-carriers", "Lotniskowce mogą być używane do startowania samolotów kompatybilnych z lotniskowcami.");
tmp.Add("tooltip-commander", "Dowódcy / generałowie nie mogą atakować, ale działają jako jednostki wsparcia. Dają bonusy obrażeń sojusznikom wokół siebie.");
// Typographic quotes „ ” inside the string are ordinary characters. Only a plain double quote
// would need escaping in a C# literal.
tmp.Add("tooltip-prototype", "Prototypy podwajają koszt jednostki, a sztuczna inteligencja rzadko lub w ogóle ich nie kupuje, jeśli ustawienie „Skoncentrowanie Historyczne” jest włączone.");
tmp.Add("tooltip-supply unit", "Nie może atakować, ale zamiast tego dostarcza zaopatrzenie (amunicję i paliwo) sojusznikom.");
tmp.Add("tooltip-radar", "RADAR-y wykrywają samoloty w obszarze na podstawie ich parametru zasięgu, przez mgłę wojenną.");
tmp.Add("tooltip-sonar", "Jednostki wyposażone w sonar mogą wykrywać statki wokół siebie, przez mgłę wojenną.");
tmp.Add("tooltip-supply depot", "Jednostki na mapie mogą korzystać z magazynu zaopatrzenia jako źródła zaopatrzenia.");
tmp.Add("tooltip-partisan", "Partyzanci pojawiają się na terytorium okupowanym po pewnym czasie.");
tmp.Add("tooltip-missile", "Pociski rakietowe automatycznie niszczą się po wykonaniu ataku.");
tmp.Add("tooltip-patrol boat", "Kanonierki / Łodzie patrolowe mogą poruszać się po rzecznych polach. Mają również kary obrażeń w stosunku do zwykłych statków.");
// A long two-sentence tooltip kept as one value.
tmp.Add("tooltip-convoys", "Jednostki konwojowe automatycznie niszczą się, gdy dotrą do przyjaznego portu, a ich koszt/wartość automatycznie przekazywane jest właścicielowi portu. Służą jako sposób na przekazywanie pieniędzy między graczami.");
tmp.Add("tooltip-coastal batteries", "Pozwala jednostce naziemnej atakować statki.");
tmp.Add("tooltip-pontoons", "Sojusznicy mogą przekraczać rzeki tam, gdzie znajduje się ta jednostka.");
tmp.Add("tooltip-engineers", "Inżynierowie mają różne bonusy obrażeń na polach miejskich, ale mają także zdolność do budowania struktur.");
tmp.Add("tooltip-obstacles", "Blokują ruch czołgów / jednostek mechanicznych.");
tmp.Add("tooltip-amphibious", "Może swobodnie przemieszczać się po polu rzecznym.");
// Scenario selection screen labels.
tmp.Add("txt-standalone scenarios", "Samodzielne Scenariusze");
tmp.Add("txt-scenarios", "Scenariusze");
tmp.Add("txt-countries", "Kraje");
tmp.Add("txt-configuration", "Konfiguracja");
tmp.Add("txt-income", "Dochód");
// "txt-map size" ends with ": ". The four size words below are stored in lowercase.
tmp.Add("txt-map size", "Rozmiar mapy: ");
tmp.Add("txt-size small", "mały");
tmp.Add("txt-size medium", "średni");
tmp.Add("txt-size large", "duży");
tmp.Add("txt-size huge", "ogromny");
// The lock-file label. Its explanation sits under "tooltip-lock file" a few entries later.
tmp.Add("txt-lock file", "Zablokuj plik");
// Random scenario generator texts.
tmp.Add("btn-random scenario generator", "Losowy Generator Scenariuszy");
tmp.Add("drpdwn-human", "Człowiek");
// The key contains "IA" while the value is the Polish phrase for artificial intelligence. The key
// must be used exactly as spelled.
tmp.Add("drpdwn-IA", "Sztuczna Inteligencja");
tmp.Add("tooltip-ffa", "Brak sojuszy, każdy gracz dla siebie.");
tmp.Add("tooltip-lock file", "Zapisy nie mogą być otwierane w edytorze mapy, a wszystkie ustawienia są zablokowane.");
tmp.Add("inpt-look for scenario", "Wyszukaj scenariusz...");
tmp.Add("txt-random scenario generator", "Generator losowych scenariuszy");
// "Work in progress" label.
tmp.Add("txt-wip", "Praca w toku");
tmp.Add("txt-number of players", "Liczba graczy");
tmp.Add("txt-width", "Szerokość");
tmp.Add("txt-height", "Wysokość");
tmp.Add("txt-month", "Miesiąc");
tmp.Add("txt-day", "Dzień");
tmp.Add("txt-days per turn", "Dni na turę");
tmp.Add("txt-biome", "Bioma");
tmp.Add("txt-random++", "Losowe++");
// Slider labels, prefixed "sldr-". Each begins with "Ilość".
tmp.Add("sldr-water amount", "Ilość wody");
tmp.Add("sldr-thick forest", "Ilość gęstego lasu");
tmp.Add("sldr-thin forest", "Ilość cienkiego lasu");
tmp.Add("sldr-bocage", "Ilość bocage");
tmp.Add("sldr-marsh", "Ilość bagien");
tmp.Add("sldr-hills", "Ilość wzgórz");
tmp.Add("sldr-dunes", "Ilość wydm");
tmp.Add("sldr-desert rocks", "Ilość skał pustynnych");
tmp.Add("sldr-mountains", "Ilość gór");
tmp.Add("sldr-cities", "Ilość miast");
// Generator option toggles.
tmp.Add("tggl-islands map", "Mapa wyspowa");
tmp.Add("tggl-random countries", "Losowe kraje");
tmp.Add("tggl-AI only", "Tylko AI kontrolowane gracze (wszyscy)");
tmp.Add("tggl-generate airfields", "Generuj lotniska");
tmp.Add("tggl-generate factories", "Generuj fabryki");
tmp.Add("tggl-spawn units", "Generuj jednostki");
tmp.Add("tggl-generate roads", "Generuj drogi");
// Layout toggles for vertical and horizontal arrangement.
tmp.Add("tggl-vertical layout", "Układ pionowy");
tmp.Add("tggl-horizontal layout", "Układ poziomy");
tmp.Add("btn-generate", "Generuj");
// Generator validation errors. The required minimum of two players appears only as text in the
// first message.
tmp.Add("error-wrong players count", "Musi być co najmniej 2 graczy.");
tmp.Add("error-wrong map size", "Wysokość lub szerokość mapy jest nieprawidłowa.");
tmp.Add("error-wrong date", "Wybrana data jest niepoprawna.");
// These two errors begin with a space, so they read as continuations after a player name.
tmp.Add("error-player no faction", " nie ma przypisanego zespołu.");
tmp.Add("error-player no country", " nie ma przypisanego kraju.");
// Error when no player is set to take the first turn.
tmp.Add("error-no playing first", "Nie ustawiono gracza do pierwszej tury.");
// Mod manager texts.
tmp.Add("txt-mods manager", "Menedżer modów");
tmp.Add("btn-modding tutorial", "Samouczek tworzenia modów");
tmp.Add("btn-apply changes", "Zastosuj zmiany");
tmp.Add("inpt-give mod name", "Podaj nazwę swojego moda...");
tmp.Add("confirm-mod deletion", "Czy na pewno chcesz usunąć ten mod?");
tmp.Add("error-mod already exist", "Mod o tej nazwie już istnieje. Proszę wybrać inną nazwę dla swojego moda.");
// Ends with ": " so a reason can follow it.
tmp.Add("error-get subscribed mods", "Nie można pobrać subskrybowanych modów: ");
// Steam Workshop panel labels.
tmp.Add("txt-steam workshop manager", "Menedżer Warsztatu Steam");
tmp.Add("txt-your mods on steam", "Twoje mody na Steam");
tmp.Add("txt-mod privacy", "Prywatny");
tmp.Add("txt-mod path", "Ścieżka: ");
tmp.Add("txt-mod description", "Opis");
tmp.Add("txt-change log", "Dziennik zmian");
tmp.Add("txt-mod tags", "Wybierz odpowiednie tagi dla swojego moda:");
// Workshop tag names.
tmp.Add("txt-tag maps", "Mapy");
tmp.Add("txt-tag musics", "Muzyka");
tmp.Add("txt-tag wallpapers", "Tapety");
tmp.Add("txt-tag graphics", "Grafika");
tmp.Add("txt-tag campaigns", "Kampanie");
tmp.Add("txt-tag units", "Jednostki");
tmp.Add("txt-tag sounds", "Dźwięki");
tmp.Add("txt-tag videos", "Filmy");
tmp.Add("txt-tag tiles", "Kafelki");
// Progress message during upload.
tmp.Add("txt-mod upload process", "Trwa wgrywanie twojego moda na Steam Workshop, proszę czekać...");
tmp.Add("txt-steam workshop item creation", "Tworzenie przedmiotu na Steam Workshop");
tmp.Add("inpt-enter mod name", "Podaj nazwę swojego moda...");
tmp.Add("inpt-write mod description", "Napisz opis swojego moda tutaj...");
tmp.Add("inpt-write mod change log", "Napisz dziennik zmian dla tego uploadu tutaj...");
// Mod tool buttons.
tmp.Add("btn-create mod folder", "Generuj folder moda");
tmp.Add("btn-create template units", "Utwórz szablon wszystkich jednostek");
tmp.Add("btn-create template tiles", "Utwórz szablon wszystkich kafelków");
tmp.Add("btn-upload mod to steam", "Wgraj mod na Steam");
tmp.Add("btn-update mod", "Aktualizuj mod na Steam");
tmp.Add("info-successful steam mod upload", "Twój mod został pomyślnie wgrany na Warsztat!");
// The 1 MB size limit appears here only as text, stated twice in the same value.
tmp.Add("error-thumbnail too big", "Miniatura twojego moda ma rozmiar powyżej 1 MB. Steam akceptuje tylko pliki < 1 MB jako miniatury.");
// Workshop failure messages. They share their closing sentence but are separate keys.
tmp.Add("error-cannot delete steam mod", "Wystąpił błąd podczas usuwania twojego moda z Steam. Proszę spróbować ponownie później.");
tmp.Add("error-cannot create steam mod", "Wystąpił błąd podczas tworzenia twojego moda na Steam. Proszę spróbować ponownie później.");
tmp.Add("error-cannot submit steam mod", "Wystąpił błąd podczas przesyłania twojego moda na Steam. Proszę spróbować ponownie później.");
tmp.Add("error-cannot retrieve mod info", "Wystąpił błąd podczas próby pobierania informacji o tym modzie. Proszę spróbować ponownie później.");
tmp.Add("error-cannot retrieve client mods", "Wystąpił błąd podczas próby pobierania twoich modów z warsztatu. Proszę spróbować ponownie później.");
tmp.Add("error-mod missing at location", "Nie można znaleźć moda na wyznaczonym miejscu. Sprawdź lokalizację instalacji swojego moda.");
// Settings menu section headings.
tmp.Add("txt-settings", "Ustawienia");
tmp.Add("txt-audio", "Dźwięk");
tmp.Add("txt-game", "Gra");
tmp.Add("txt-map editor", "Edytor Mapy");
tmp.Add("txt-gameplay", "Rozgrywka");
tmp.Add("txt-graphics", "Grafika");
tmp.Add("txt-camera", "Kamera");
tmp.Add("txt-overlay", "Nakładka");
tmp.Add("txt-misc", "Różne");
// AI difficulty levels. "Hardcore" stays unchanged in the value.
tmp.Add("txt-AI difficulty", "Poziom trudności SI");
tmp.Add("txt-easy", "Łatwy");
tmp.Add("txt-normal", "Normalny");
tmp.Add("txt-hard", "Trudny");
tmp.Add("txt-hardcore", "Hardcore");
// Resolution and damage modifier labels.
tmp.Add("txt-resolution", "Rozdzielczość");
tmp.Add("txt-winter damage modifier", "Modyfikator uszkodzeń zimą");
tmp.Add("txt-random damage modifier", "Losowy modyfikator uszkodzeń");
tmp.Add("txt-zoom speed", "Prędkość przybliżania");
tmp.Add("txt-units size", "Rozmiar jednostek");
tmp.Add("btn-reset all", "Zresetuj wszystko");
tmp.Add("btn-key bindings", "Przypisywanie klawiszy");
// Settings tooltips.
tmp.Add("tooltip-difficulty", "Poziom trudności dostosuje jakość jednostek zakupionych przez SI.");
tmp.Add("tooltip-winter damage", "Gdy jednostka przemieszcza się z zimowego pola na inne, poniesie straty w oparciu o koszt punktów ruchu pola.");
tmp.Add("tooltip-random damage", "Przed zadaniem obrażeń można zastosować losowy modyfikator, aby symulować rzeczywistość.");
// Gameplay rule toggles.
tmp.Add("tggl-historical focus", "Historyczne skupienie");
tmp.Add("tggl-fog of war", "Mgła wojny");
tmp.Add("tggl-zone of control", "Strefa Kontroli");
tmp.Add("tggl-manpower", "Rezerwa ludzka");
tmp.Add("tggl-policies", "Polityka/doktryny");
tmp.Add("tggl-research", "Badania (technologia)");
tmp.Add("tggl-morale", "Duch walki");
tmp.Add("tggl-bad weather", "Złe warunki pogodowe");
tmp.Add("tggl-partisans", "Partyzanci");
tmp.Add("tggl-overrun", "Mechanika wyczerpania");
tmp.Add("tggl-units production time", "Produkcja jednostek trwa pewien czas");
tmp.Add("tggl-unlimited supplies", "Nielimitowane zaopatrzenie dla jednostek");
tmp.Add("tggl-realistic supplies", "Realistyczny system zaopatrzenia");
tmp.Add("tggl-realistic planes", "Samoloty rozbijają się, gdy brakuje paliwa");
tmp.Add("tggl-one more tile planes", "Samoloty mogą się poruszać po ataku");
// Graphics and display toggles.
tmp.Add("tggl-fullscreen", "Tryb pełnoekranowy");
tmp.Add("tggl-clouds GFX", "Pokaż chmury");
tmp.Add("tggl-weather GFX", "Efekty cząsteczkowe pogody");
tmp.Add("tggl-show borders", "Pokaż granice państw");
tmp.Add("tggl-no unit rotation", "Wyłącz obracanie jednostek");
tmp.Add("tggl-side rotations only", "Tylko obracanie w lewo / prawo jednostek");
tmp.Add("tggl-more contrast", "Więcej kontrastu dla wybranej jednostki");
tmp.Add("tggl-show units number", "Pokaż numer tworzenia jednostek");
tmp.Add("tggl-hide units stats", "Ukryj statystyki jednostek na licznikach");
tmp.Add("tggl-show unit out of actions", "Pokaż wskaźnik jednostki poza akcją");
tmp.Add("tggl-inactive units blink", "Podświetl jednostki z potencjalnymi akcjami");
tmp.Add("tggl-always blink", "Zawsze podświetl, niezależnie od odległości");
// Accessibility and interface toggles.
tmp.Add("tggl-colorblind mode", "Tryb dla daltonistów");
tmp.Add("tggl-disable battle preview", "Wyłącz podgląd bitwy");
tmp.Add("tggl-hide core units visual", "Ukryj wizualne wskazówki dla jednostek podstawowych");
tmp.Add("tggl-instant season change", "Natychmiastowa zmiana pory roku");
// Camera control toggles.
tmp.Add("tggl-inverted zoom", "Odwrócone przybliżanie przy pomocy kółka myszy");
tmp.Add("tggl-move with edges", "Przesuwanie kamery myszką na krawędziach ekranu");
tmp.Add("tggl-move with left click", "Przesuwanie kamery lewym przyciskiem myszy");
tmp.Add("tggl-move to pos", "Przesuwanie kamery do kursora podczas przybliżania");
tmp.Add("tggl-follow AI moves", "Kamera podąża za ruchami SI");
// Miscellaneous behaviour toggles.
tmp.Add("tggl-disable chat", "Czat online WYŁ.");
tmp.Add("tggl-tooltips", "Pokaż podpowiedzi");
tmp.Add("tggl-show tile infos", "Pokaż szczegóły/ informacje na temat pól");
tmp.Add("tggl-unit suffix", "Nazwa jednostki zawiera numer tworzenia");
tmp.Add("tggl-fast AI", "Szybka SI (wszystko)");
tmp.Add("tggl-fast AI allies", "Szybka SI (tylko sojusznicy)");
tmp.Add("tggl-slow AI", "Wolna SI");
// Interface convenience toggles.
tmp.Add("tggl-auto close popups", "Automatyczne zamykanie okienek");
tmp.Add("tggl-quick move", "Brak animacji ruchu jednostki");
tmp.Add("tggl-realistic unit naming", "Rzeczywiste nazwy jednostek");
tmp.Add("tggl-disable vanilla soundtracks", "Wyłącz podstawowe ścieżki dźwiękowe");
tmp.Add("txt-camera background color", "Kolor tła mapy");
// Long explanations for the gameplay rules above, one sentence group per key.
tmp.Add("tooltip-historical focus", "Nie dotyczy scenariuszy kampanii. Gracze SI będą zachowywać się bliżej historycznych wydarzeń. Włącz to, jeśli chcesz mniej swobodnej gry.");
tmp.Add("tooltip-fog of war", "Mgła wojny będzie ukrywać obszary mapy, na których nie masz widoczności.");
// The value mentions moving one hex at a time, written as "1 sześciokąt".
tmp.Add("tooltip-zone of control", "Jednostki lądowe będą blokować ruch wroga wokół siebie, zmuszając go do poruszania się o 1 sześciokąt na raz.");
tmp.Add("tooltip-manpower", "Rezerwa ludzka działa jako miękki limit jednostek. Każdy punkt zwycięstwa dostarcza określoną ilość rezerwy ludzkiej, którą można wykorzystać do rekrutowania wojsk.");
tmp.Add("tooltip-policies", "Użyj punktów sztabu generalnego (HQ), aby wybrać spośród kilku doktryn i dać swojemu krajowi przewagę w określonej dziedzinie.");
tmp.Add("tooltip-research", "Jednostki nie będą już odblokowywane w ich historycznej dacie. Będziesz miał możliwość wykorzystania punktów badawczych, aby przyspieszyć badania tego lub tamtego rodzaju jednostki.");
// The value names four colours and what each morale level means, all in one string.
tmp.Add("tooltip-morale", "Duch walki będzie dawał premie lub kary w zależności od poziomu morale jednostki. Zielony jest bardzo dobry, szary jest dobry/normalny, żółty jest zły, czerwony jest naprawdę zły.");
tmp.Add("tooltip-bad weather", "Złe warunki pogodowe wpływają na ruch jednostek na mapie. Wpływa także na widoczność dla jednostek powietrznych.");
tmp.Add("tooltip-partisans", "Partyzanci zaczną pojawiać się po zajęciu kraju. Będą próbować odzyskać miasta i wysadzić mosty.");
tmp.Add("tooltip-overrun", "Czołgi i piechota zmechanizowana będą mogły poruszać się wewnątrz pola, z którego wycofał się zaatakowany wróg. Będą mogły zaatakować jeszcze raz w tym samym ruchu.");
tmp.Add("tooltip-production takes time", "Jednostki nie będą dostępne od razu po ich zakupie. Będą miały odliczanie czasu, zanim zostaną dostępne do rozmieszczenia na mapie.");
// A two-sentence explanation stored as one value.
tmp.Add("tooltip-realistic supplies", "Złożone dostawy dodadzą linię zaopatrzenia rozpoczynającą się od najbliższego miasta, które produkuje najwięcej zaopatrzenia, do twojej jednostki. Tę linię zaopatrzenia można przerwać lub zmniejszyć obecnością jednostek wroga na niej lub wokół niej.");
tmp.Add("tooltip-units number", "Po zakupie jednostki zostaje jej przypisany numer. Numer ten będzie używany do identyfikacji jednostki i sprawi, że będą one mniej podobne do siebie. Numer ten będzie widoczny na liczniku jednostki.");
// Camera and AI-speed setting tooltips.
tmp.Add("tooltip-move with edges", "Kamera będzie poruszać się w kierunku, w którym znajduje się mysz na krawędziach ekranu.");
tmp.Add("tooltip-move cam left click", "Przesuwaj kamerę, używając lewego przycisku myszy zamiast środkowego przycisku myszy.");
tmp.Add("tooltip-fast AI", "Wszyscy gracze SI będą grać na maksymalnej prędkości.");
tmp.Add("tooltip-fast AI allies", "Tylko sojusznicy gracze SI będą grać na maksymalnej prędkości. Przeciwnicy będą grać normalnie.");
tmp.Add("tooltip-slow AI", "Ruchy SI zostaną spowolnione, aby gracz miał czas, aby zobaczyć każdą akcję w szczegółach.");
tmp.Add("tooltip-realistic unit naming", "Zmieni nazwy standardowych jednostek na słowa takie jak: Batalion, Eskadra, itp.");
tmp.Add("tooltip-disable vanilla musics", "Zignoruje wszystkie ścieżki dźwiękowe gry podstawowej i odtworzy tylko te zmodyfikowane.");
// The "#FFFFFF" example is literal text. The "#" has no special meaning inside a C# string.
tmp.Add("tooltip-camera background", "Służy do zmiany koloru tła na mapie. Kolor musi być podany w formacie heksadecymalnym, np. #FFFFFF");
// The value ends with a note about real-time multiplayer, as part of the same string.
tmp.Add("tooltip-instant season change", "Nie zostanie odtworzona żadna animacja / płynny przejście. Mapa automatycznie zmieni porę roku wszystkich pól natychmiast. Niekompatybilne z wieloosobową rozgrywką w czasie rzeczywistym.");
// Key binding labels, prefixed "kbd-". The camera moves and the overlay moves share identical
// Polish texts under separate keys.
tmp.Add("kbd-move cam up", "Przesuń w górę");
tmp.Add("kbd-move cam down", "Przesuń w dół");
tmp.Add("kbd-move cam left", "Przesuń w lewo");
tmp.Add("kbd-move cam right", "Przesuń w prawo");
tmp.Add("kbd-zoom in cam", "Powiększ");
tmp.Add("kbd-zoom out cam", "Pomniejsz");
tmp.Add("kbd-toggle overlay", "Pokaż / Ukryj nakładkę");
tmp.Add("kbd-move overlay up", "Przesuń w górę");
tmp.Add("kbd-move overlay down", "Przesuń w dół");
tmp.Add("kbd-move overlay left", "Przesuń w lewo");
tmp.Add("kbd-move overlay right", "Przesuń w prawo");
// Overlay scaling and opacity bindings.
tmp.Add("kbd-scale up", "Skaluj w górę");
tmp.Add("kbd-scale down", "Skaluj w dół");
tmp.Add("kbd-increase opacity", "Zwiększ przejrzystość");
tmp.Add("kbd-decrease opacity", "Zmniejsz przejrzystość");
// Gameplay key binding labels.
tmp.Add("kbd-quicksave", "Szybki zapis");
tmp.Add("kbd-attack unit", "Atakuj jednostkę");
tmp.Add("kbd-move unit", "Przesuń jednostkę");
tmp.Add("kbd-unselect unit", "Odznacz jednostkę");
tmp.Add("kbd-disengage unit", "Odłącz jednostkę");
tmp.Add("kbd-undo", "Cofnij ruch jednostki");
tmp.Add("kbd-waypoints", "Zarządzaj punktami trasy");
tmp.Add("kbd-disband", "Rozwiązuj jednostkę");
tmp.Add("kbd-skip unit", "Pomiń jednostkę na 1 turę");
tmp.Add("kbd-show history", "Pokaż historię jednostki");
// Unit cycling bindings. The next and previous variants are separate keys.
tmp.Add("kbd-next unit", "Przełącz się między jednostkami (następna)");
tmp.Add("kbd-prev unit", "Przełącz się między jednostkami (poprzednia)");
tmp.Add("kbd-next plane", "Przełącz się między samolotami (następny)");
tmp.Add("kbd-next ship", "Przełącz się między statkami (następny)");
tmp.Add("kbd-next ground unit", "Przełącz się między jednostkami lądowymi (następna)");
tmp.Add("kbd-focus selected unit", "Przesuń kamerę do wybranej jednostki");
// "NATO" is kept as is in the value.
tmp.Add("kbd-switch NATO", "Przełącz między licznikami NATO a standardowymi");
tmp.Add("kbd-show urban areas", "Pokaż obszary miejskie");
tmp.Add("kbd-toggle minimap", "Pokaż / ukryj minimapę");
tmp.Add("kbd-swap air ground units", "Przełącz widok na powietrze / ląd");
tmp.Add("kbd-toggle oob", "Otwórz / Zamknij kolejność bitwy");
tmp.Add("kbd-hide all units", "Ukryj / pokaż wszystkie jednostki na mapie");
// Unit action and resupply bindings.
tmp.Add("kbd-sleep unit", "Uśpi jednostkę");
tmp.Add("kbd-resupply HP", "Napraw wybraną jednostkę");
tmp.Add("kbd-resupply ammo", "Uzupełnij amunicję wybranej jednostce");
tmp.Add("kbd-resupply fuel", "Uzupełnij paliwo wybranej jednostce");
tmp.Add("kbd-resupply ammo and fuel", "Uzupełnij amunicję i paliwo wybranej jednostce");
// Editor-only binding labels. Their explanations follow as tooltip- keys.
tmp.Add("kbd-toggle paratroopers", "Przełącz stan spadochroniarza");
tmp.Add("kbd-toggle submarine", "Przełącz stan nurka / powierzchni");
tmp.Add("kbd-set defensive AI", "Ustaw jednostkę SI jako obronną");
tmp.Add("kbd-set unit target", "Ustaw jednostkę jako cel scenariusza");
tmp.Add("kbd-eye dropper", "Kopiuj pole");
// Key binding explanations.
tmp.Add("tooltip-disengage", "Wyczyść wszystkie cele dla obecnie wybranej jednostki.");
tmp.Add("tooltip-waypoints", "Umieszczanie / usuwanie punktów trasy dla wybranej jednostki. Przytrzymaj ten klawisz i wykonaj lewe kliknięcie.");
// Single quotes inside a double-quoted C# string need no escaping.
tmp.Add("tooltip-toggle paratroopers", "W edytorze map, gdy masz mysz nad jednostką spadochronowca, to przełączy jej stan między 'Powietrzny' a 'Lądowy'");
tmp.Add("tooltip-toggle submarines", "W edytorze map, gdy masz mysz nad nurkiem, to przełączy jego stan między 'nurkowanie' a 'powierzchnia'");
tmp.Add("tooltip-toggle AI defensive", "W edytorze map, naciskając ten klawisz, gdy masz mysz nad dowolną jednostką na mapie, przełączysz tryb 'obronny' dla jednostki tylko dla SI");
tmp.Add("tooltip-unit set target", "W edytorze map, naciskając ten klawisz z myszą nad jednostką, ustawisz jednostkę jako cel, który trzeba zabić, aby osiągnąć zwycięstwo");
// Multiplayer texts begin here. This label ends with ": ".
tmp.Add("txt-multiplayer version", "Wersja wieloosobowa: ");
tmp.Add("txt-password", "Hasło");
tmp.Add("txt-ready", "Gotowy");
tmp.Add("txt-playing as", "Gra jako");
tmp.Add("txt-host player", "Gospodarz");
tmp.Add("txt-waiting for human player", "Oczekiwanie na gracza (Automatycznie zastąpione przez AI, jeśli puste)");
// A description that spells out the PBEM abbreviation inside the value.
tmp.Add("txt-pbem description", "PBEM = Gra przez e-mail = Wieloosobowa asynchroniczna. Minimum 2 graczy ludzkich. Maksymalnie 2 graczy ludzkich i dowolna ilość AI.");
// Sign-in and registration placeholders, each ending in an ellipsis.
tmp.Add("inpt-enter username", "Wprowadź swoją nazwę użytkownika...");
tmp.Add("inpt-enter password", "Wprowadź swoje hasło...");
tmp.Add("txt-sign in", "Zaloguj się");
tmp.Add("btn-connect", "Połącz");
tmp.Add("btn-create account", "Utwórz konto");
tmp.Add("btn-register", "Zarejestruj");
tmp.Add("btn-forgotten password", "Zapomniałeś hasła?");
tmp.Add("txt-sign up", "Zarejestruj się");
tmp.Add("txt-email", "E-mail");
tmp.Add("txt-user agreements", "Umowa użytkownika");
tmp.Add("inpt-enter email", "Wprowadź swój adres e-mail...");
tmp.Add("txt-new password", "Nowe hasło");
// Password reset and verification labels.
tmp.Add("txt-password reset", "Resetowanie hasła");
tmp.Add("txt-confirm password", "Potwierdź hasło");
tmp.Add("txt-verification code", "Kod weryfikacyjny");
tmp.Add("inpt-confirm password", "Potwierdź swoje hasło...");
tmp.Add("inpt-verification code", "Wprowadź kod weryfikacyjny...");
tmp.Add("btn-request code", "Zażądaj kodu weryfikacyjnego");
tmp.Add("btn-set new password", "Ustaw nowe hasło");
// Account deletion texts.
tmp.Add("txt-account deletion", "Usuwanie konta");
tmp.Add("btn-confirm delete account", "Usuń konto na zawsze");
// The user agreement is one value. "\n\n" escapes separate its paragraphs with blank lines, and
// "\n\n\n" before the closing line leaves two blank lines.
tmp.Add("txt-eula", "Korzystając z naszych usług, zgadzasz się na:\n\n- Udostępnienie podstawowych informacji w celu utworzenia konta (e-mail, nazwa użytkownika, hasło).\n\n- Otrzymywanie powiadomień e-mailem o następujących zdarzeniach: resetowanie hasła, zakończenie tury przeciwnika.\n\n- Korzystanie z serwera gry wyłącznie w celu utworzenia konta, hostowania gry lub dołączenia do gry innych graczy.\n\n- Wszystkie przechowywane informacje mogą być trwale usunięte, jeśli sytuacja tego wymaga w okresie beta.\n\n- Bądź grzeczny wobec innych graczy i zachowuj się przyzwoicie.\n\n- Nie udostępniaj swojego hasła innym osobom.\n\n- Niewłaściwe zachowanie może skutkować trwałym banem (zbanowaniem na bardzo długo).\n\n\nMiłej zabawy!");
// Lobby list column labels.
tmp.Add("txt-players in lobby", "Gracze w lobby online: ");
tmp.Add("txt-map name", "Mapa");
tmp.Add("txt-size", "Rozmiar");
tmp.Add("txt-player hosting", "Gospodarz gry");
tmp.Add("txt-player's turn", "Tura gracza");
tmp.Add("txt-join as", "Zagraj jako");
tmp.Add("txt-winner", "Zwycięzca");
tmp.Add("txt-loser", "Przegrany");
tmp.Add("txt-players", "Gracze");
// Player statistics column labels.
tmp.Add("txt-games won", "Zwycięstwa");
tmp.Add("txt-games lost", "Przegrane");
tmp.Add("txt-ratio", "Stosunek");
tmp.Add("txt-platform", "Platforma");
tmp.Add("txt-last login", "Ostatnie logowanie");
tmp.Add("txt-joined date", "Data dołączenia");
// Multiplayer lobby buttons.
tmp.Add("btn-online chat", "Czat online");
tmp.Add("btn-host game", "Hostuj grę");
tmp.Add("btn-join pbem", "Dołącz do PBEM");
tmp.Add("btn-join real time", "Dołącz w czasie rzeczywistym");
tmp.Add("btn-continue pbem", "Kontynuuj PBEM");
tmp.Add("btn-archives", "Archiwa");
tmp.Add("btn-leaderboard", "Tablica wyników");
tmp.Add("btn-refresh", "Odśwież");
tmp.Add("btn-delete account", "Usuń konto");
// First server error message.
tmp.Add("error-cannot reach server", "Nie można połączyć się z serwerem!");
// Tooltips explaining the two multiplayer modes.
tmp.Add("tooltip-pbem games", "PBEM oznacza 'Gra przez e-mail'. To asynchroniczny sposób rozgrywki wieloosobowej, w którym ty i twój przeciwnik wykonujecie swoje tury, kiedy tylko możecie.");
tmp.Add("tooltip-real time mp", "Rozgrywka wieloosobowa w czasie rzeczywistym, wymagająca, aby wszyscy gracze byli podłączeni w tym samym czasie.");
// Game list action buttons.
tmp.Add("btn-join game", "Dołącz do gry");
tmp.Add("btn-continue game", "Kontynuuj grę");
tmp.Add("btn-delete game", "Usuń grę");
tmp.Add("btn-leave game", "Opuść grę");
tmp.Add("btn-start game", "Rozpocznij grę");
tmp.Add("btn-host pbem", "Hostuj grę PBEM");
tmp.Add("btn-host real time", "Hostuj grę w czasie rzeczywistym");
// Message shown when the game list is empty.
tmp.Add("txt-no games hosted", "Obecnie nie ma hostowanych gier. Może chciałbyś zhostować jedną?");
// A themed message; the weekday is fixed in the text.
tmp.Add("txt-loser day", "Dziś jest piątek, a piątek to 'Dzień Przegranych', bo wierzymy, że nawet najsłabsi zasługują na zwycięstwo!");
// Multiplayer status notices.
tmp.Add("info-kicked out", "Zostałeś wyrzucony z gry przez gospodarza.");
tmp.Add("info-game deleted", "Gra została usunięta.");
tmp.Add("info-upload start", "Rozpoczęcie przesyłania...");
tmp.Add("info-downloading map", "Pobieranie mapy... ");
tmp.Add("info-game hosted", "Gra została zhostowana.");
tmp.Add("info-password reset", "Twoje hasło zostało pomyślnie zresetowane.");
// Account and server errors. Several end with a request to contact the developer.
tmp.Add("error-missing information", "Pola e-mail lub nazwy użytkownika są puste.");
tmp.Add("error-password reset", "Wystąpił błąd podczas resetowania hasła. Skontaktuj się z deweloperem.");
tmp.Add("error-passwords dont match", "Twoje hasła nie pasują do siebie. Proszę sprawdź, co wpisałeś.");
tmp.Add("error-invalid username", "Podana nazwa użytkownika jest nieprawidłowa.");
tmp.Add("error-invalid email", "Podany adres e-mail jest nieprawidłowy.");
tmp.Add("error-invalid password", "Podane hasło jest nieprawidłowe.");
tmp.Add("error-empty username", "Nazwa użytkownika jest pusta.");
tmp.Add("error-empty email", "E-mail jest pusty.");
tmp.Add("error-empty password", "Hasło jest puste.");
// Connection-state error.
tmp.Add("error-photon connexion", "Nie jesteś jeszcze podłączony do usług online. Spróbuj ponownie później.");
tmp.Add("error-no agreements", "Musisz zaakceptować umowę użytkownika.");
tmp.Add("error-username email taken", "Ten e-mail lub nazwa użytkownika są już zajęte.");
tmp.Add("error-not player turn", "To jeszcze nie twoja kolej.");
tmp.Add("error-missing user", "Nazwa użytkownika jest albo nieprawidłowa, albo nie istnieje w bazie danych.");
tmp.Add("error-game host", "Wystąpił błąd podczas hostowania gry. Skontaktuj się z deweloperem.");
tmp.Add("error-game deleted", "Wystąpił błąd podczas usuwania gry. Skontaktuj się z deweloperem.");
// The status code 500 appears in the text only.
tmp.Add("error-server error", "Serwer napotkał problem podczas przetwarzania twojej prośby. Błąd 500. Skontaktuj się z deweloperem.");
// A message about untranslated scenario descriptions, written in the translator's voice.
tmp.Add("txt-warning scenario description", "Z uwagi na ogromną ilość scenariuszy w grze oraz fakt, że poniższy tekst dostarcza tylko kontekst historyczny, nie tłumaczyłem go, ponieważ zajęłoby to wieczność. Przepraszam za niedogodności.");
// Reconnection status texts.
tmp.Add("info-multiplayer reconnecting", "Ponowne łączenie...");
tmp.Add("info-multiplayer reconnected", "Ponownie połączono!");
tmp.Add("info-host left game", "Gospodarz gry opuścił grę");
// Unlike "info-chat mention", these two start without a leading space.
tmp.Add("info-left the game", "opuścił grę");
tmp.Add("info-joined the game", "dołączył do gry");
// Ends with "do " and a trailing space.
tmp.Add("info-sending map to", "Wysyłanie pliku z zapisem mapy do ");
tmp.Add("error-disconnected from multiplayer", "Zostałeś rozłączony z serwerem. Czy chcesz spróbować ponownie się połączyć?");
// Ends with ": " so a request name can follow.
tmp.Add("error-RPC processing", "Gra nie mogła przetworzyć zapytania: ");
// Battle preview modifier labels, prefixed "battlepreview-".
tmp.Add("battlepreview-base damage", "Podstawowe obrażenia");
tmp.Add("battlepreview-hero", "Bohater");
tmp.Add("battlepreview-veterancy", "Doświadczenie");
tmp.Add("battlepreview-special unit", "Jednostka specjalna");
tmp.Add("battlepreview-recon", "Zwiadowca");
tmp.Add("battlepreview-generals", "Generałowie");
tmp.Add("battlepreview-flamethrower", "Miotacz ognia");
tmp.Add("battlepreview-torpedo", "Torpeda");
tmp.Add("battlepreview-submarine", "Okręt podwodny");
tmp.Add("battlepreview-hill", "Wzgórze");
tmp.Add("battlepreview-policies", "Polityki");
tmp.Add("battlepreview-hp", "Punkty życia");
tmp.Add("battlepreview-morale", "Duch");
tmp.Add("battlepreview-armour", "Pancerz");
// More battle preview labels. The weather and biome ones are added much later in the table.
tmp.Add("battlepreview-heavy bomber", "Ciężki bombowiec");
tmp.Add("battlepreview-submerged", "Zanurzony");
tmp.Add("battlepreview-entrenchment", "Okopy");
tmp.Add("battlepreview-river bridge", "Rzeka / Most");
tmp.Add("battlepreview-terrain", "Teren");
tmp.Add("battlepreview-tank penalty", "Kara dla czołgów");
tmp.Add("battlepreview-mountaineers", "Górale");
tmp.Add("battlepreview-encirclement", "Okrążenie");
tmp.Add("battlepreview-landing", "Lądowanie");
tmp.Add("battlepreview-other", "Inne");
// Tile state tooltip.
tmp.Add("tooltip-frozen tile", "Ten kafelek jest zamarznięty. Statki nie mogą się po nim poruszać, a jednostki lądowe mogą się po nim poruszać");
// Tooltips for purchase options and unit traits.
tmp.Add("tooltip-turns before deployment", "Ilość tur do oczekiwania, zanim jednostka będzie gotowa do wdrożenia");
tmp.Add("tooltip-flamethrower option", "Wyposażony w miotacz ognia");
tmp.Add("tooltip-recon unit option", "Jednostka zwiadowcza");
tmp.Add("tooltip-paratrooper option", "Jednostka spadochronowa. Może być zrzucona z samolotu");
tmp.Add("tooltip-catapultable plane option", "Można wystrzelić i zasilić na statkach wyposażonych w katapultę");
tmp.Add("tooltip-carrier plane option", "Kompatybilne z lotniskowcami. Może być wystrzelone i zasilić na lotniskowcach");
// Unit option tooltips often join a short name and a sentence with a full stop.
tmp.Add("tooltip-veterans option", "Weterani. Zaczynają z lepszym doświadczeniem w walce");
tmp.Add("tooltip-winter trained option", "Przeszkolony na zimę. Nie ucierpią z powodu zimy");
tmp.Add("tooltip-horse option", "Ciągnięty przez konia");
tmp.Add("tooltip-mechanized option", "Zmechanizowane");
tmp.Add("tooltip-motorized option", "Zmotoryzowane");
tmp.Add("tooltip-drop tank option", "Zbiornik spadkowy");
tmp.Add("tooltip-bomb option", "Bomby");
tmp.Add("tooltip-atom bomb option", "Bomba atomowa");
tmp.Add("tooltip-rocket option", "Rakiety");
tmp.Add("tooltip-torpedo option", "Torpeda");
// Two-part descriptions stored as one sentence pair.
tmp.Add("tooltip-mountaineer option", "Jednostka górska. Może poruszać się po terenach górskich i otrzymuje premię do obrażeń w walce na trudnym terenie");
tmp.Add("tooltip-political unit option", "Jednostka polityczna. Otrzymuje premię do obrażeń podczas walki z jednostkami o innej ideologii");
// Unit panel action tooltips.
tmp.Add("tooltip-transfer unit", "Przenieś tę jednostkę do sojusznika");
tmp.Add("tooltip-sell unit", "Sprzedaj tę jednostkę");
tmp.Add("tooltip-dismiss shortcut", "Kliknij prawym przyciskiem myszy, aby odrzucić");
// "Koszt: " ends with a space so a figure can follow. "stopień" is a bare lowercase word.
tmp.Add("tooltip-resupply cost", "Koszt: ");
tmp.Add("tooltip-resupply rate", "stopień");
// Each stat help text starts with the stat name and a colon inside the value.
tmp.Add("tooltip-soft attack help", "Atak miękki: obrażenia zadane lądowym celom nieopancerzonym");
tmp.Add("tooltip-hard attack help", "Atak twardy: obrażenia zadane dowolnemu celowi opancerzonemu");
tmp.Add("tooltip-air attack help", "Atak powietrzny: obrażenia zadane dowolnemu celowi latającemu");
tmp.Add("tooltip-visibility help", "Widoczność: na jaką odległość (w hexagonach) jednostka może widzieć");
tmp.Add("tooltip-range help", "Zasięg ataku: na jaką odległość (w hexagonach) jednostka może atakować");
tmp.Add("tooltip-terrain help", "Ochrona terenu: zmniejsza przychodzące obrażenia");
tmp.Add("tooltip-entrenchment help", "Poziom okopów: zmniejsza przychodzące obrażenia");
// Unit panel button tooltips.
tmp.Add("tooltip-show more stats button", "Pokaż więcej statystyk");
tmp.Add("tooltip-undo button", "Cofnij ruch jednostki");
tmp.Add("tooltip-submarine button", "Zanurz / wynurz się z okrętem podwodnym");
tmp.Add("tooltip-transport mode button", "Przełącz między dostępnymi trybami transportu (statek, pociąg, samolot)");
tmp.Add("tooltip-paradrop button", "Zrzuć spadochroniarzy");
tmp.Add("tooltip-bridge button", "Wysadź / napraw most");
tmp.Add("tooltip-heal button", "Ulecz jednostkę");
tmp.Add("tooltip-resupply ammo button", "Uzupełnij amunicję");
tmp.Add("tooltip-resupply fuel button", "Uzupełnij paliwo");
tmp.Add("tooltip-resupply ammo and fuel button", "Uzupełnij amunicję i paliwo");
tmp.Add("tooltip-unit history button", "Pokaż historię jednostki");
tmp.Add("tooltip-sleep button", "Pomiń, śpij, obudź się");
tmp.Add("tooltip-next unit button", "Wybierz następną jednostkę");
tmp.Add("tooltip-prev unit button", "Wybierz poprzednią jednostkę");
tmp.Add("tooltip-buy units button", "Kup jednostki");
tmp.Add("tooltip-upgrade unit button", "Ulepsz obecnie wybraną jednostkę");
tmp.Add("tooltip-deploy button", "Wdroż jednostki");
// The shortcut text is concatenated once, when this constructor runs, from
// PlayerSettings.GetInstance().ShowHideGroundAirUnit via ToString. Rebinding the key afterwards
// does not change this stored string unless a new locale instance is built. A failure while
// reading the setting aborts the whole constructor.
tmp.Add("tooltip-swap land air view button", "Zmień widok jednostek lądowych i lotniczych - skrót: " + PlayerSettings.GetInstance().ShowHideGroundAirUnit.ToString());
// More in-game button tooltips. The settings tooltip below names its Escape shortcut as fixed
// text, unlike the concatenated entries.
tmp.Add("tooltip-nato button", "Zmień tryb graficzny jednostek między standardowym a NATO");
tmp.Add("tooltip-show buildings button", "Pokaż/Ukryj obszary miejskie na mapie");
tmp.Add("tooltip-end turn button", "Zakończ swój tur");
tmp.Add("tooltip-settings button", "Ustawienia - skrót: Escape");
tmp.Add("tooltip-playlist button", "Pokaż/Ukryj listę odtwarzania muzyki");
// Top bar tooltips. Values use " / " to separate the paired quantities.
tmp.Add("tooltip-turns played", "Liczba rozegranych tur / Maks. tury do ukończenia scenariusza");
tmp.Add("tooltip-vps info", "Kontrolowane Punkty Zwycięstwa Mistrza / Całkowita liczba Punków Zwycięstwa Mistrza na mapie");
tmp.Add("tooltip-bad weather info", "Szansa na złe warunki pogodowe na następną turę");
tmp.Add("tooltip-core units info", "Liczba jednostek rdzenia, które wdrożyłeś spośród liczby jednostek rdzenia, które możesz wdrożyć.");
// In-game information messages.
tmp.Add("info-obstructed path", "Droga jest zablokowana");
tmp.Add("info-quicksaved", "Szybkie zapisywanie!");
tmp.Add("info-loading player backup", "Ładowanie kopii zapasowej gracza.");
tmp.Add("info-loaded player backup", "Pomyślnie załadowano kopię zapasową.");
// Two scenario notices that share a structure and differ only in the option name.
tmp.Add("info-scenario disable manpower", "Ten scenariusz wymaga wyłączenia opcji 'Rezerwa'. Zostało to automatycznie wyłączone.");
tmp.Add("info-scenario disable research", "Ten scenariusz wymaga wyłączenia opcji 'Badania'. Zostało to automatycznie wyłączone.");
tmp.Add("info-end game pbem", "Wyniki końcowe gry zostały przesłane na serwer");
// Numbered upload steps. The "1 / 2" and "2 / 2" figures are plain text, and each step has its own
// key.
tmp.Add("info-end turn pbem 1", "Przesyłanie pliku 1 / 2 na serwer...");
tmp.Add("info-end turn pbem 2", "Przesyłanie pliku 2 / 2 na serwer. Zostaniesz automatycznie przeniesiony do menu głównego.");
// Messages about cycling through units.
tmp.Add("info-looped through all", "Przeszukano wszystkie jednostki!");
tmp.Add("info-no unit to loop through", "Brak jednostek do przeszukania");
tmp.Add("info-disabled policies", "Polityki są obecnie wyłączone. Musisz je włączyć w ustawieniach.");
tmp.Add("info-disabled research", "Badania są obecnie wyłączone. Musisz je włączyć w ustawieniach.");
tmp.Add("info-not available in campaign", "To menu nie jest dostępne w scenariuszach kampanii.");
tmp.Add("info-unit received hero", "otrzymał nowego bohatera!");
// In-game errors.
tmp.Add("error-not your turn", "Proszę czekać, aż nadejdzie twoja kolej, aby wykonać tę czynność.");
tmp.Add("error-need to be signed in", "Musisz być zalogowany, aby to zrobić.");
tmp.Add("error-saving pbem game", "Nie możesz wykonać zapisu, grając w trybie PBEM.");
tmp.Add("error-select unit first", "Najpierw musisz wybrać jednostkę na mapie.");
tmp.Add("error-pbem error", "Błąd podczas przetwarzania żądania. Skontaktuj się z deweloperem: ");
// The five-turn minimum appears only as text.
tmp.Add("error-cannot surrender pbem", "Nie możesz się poddać przed rozegranymi co najmniej 5 turami.");
tmp.Add("error-curr player is null", "Nie można znaleźć aktualnego gracza aktywnego.");
tmp.Add("error-could not load player backup", "Nie można było wczytać kopii zapasowej gracza.");
// Game menu labels.
tmp.Add("txt-menu", "Menu");
tmp.Add("txt-quicksave", "Szybkie zapisywanie");
tmp.Add("btn-surrender", "Poddaj się");
tmp.Add("btn-import overlay", "Importuj nakładkę");
tmp.Add("btn-audio settings", "Ustawienia audio");
tmp.Add("btn-save load", "Zapisz -- Wczytaj");
// Concatenated once at construction from PlayerSettings.GetInstance().Quicksave, like the
// swap-view tooltip above. The two reads happen in this order during the Add sequence, so both
// depend on the settings object already existing.
tmp.Add("tooltip-quicksave", "Szybkie zapisywanie - " + PlayerSettings.GetInstance().Quicksave.ToString());
// Turn summary table headings.
tmp.Add("txt-summary title", "Podsumowanie ostatniego ruchu");
tmp.Add("txt-summary country", "Kraj");
tmp.Add("txt-summary kills", "Zabici");
tmp.Add("txt-summary losses", "Straty");
tmp.Add("txt-summary ratio", "Współczynnik");
tmp.Add("txt-summary units built", "Zbudowane jednostki");
tmp.Add("txt-summary money spent", "Wydane pieniądze");
tmp.Add("txt-summary money earned", "Zarobione pieniądze");
// Bottom bar buttons.
tmp.Add("btn-objectives", "Cele");
tmp.Add("btn-map", "Mapa");
tmp.Add("btn-research", "Badania");
tmp.Add("btn-diplomacy", "Dyplomacja");
tmp.Add("btn-hide all units", "Ukryj wszystkie jednostki");
tmp.Add("btn-chat", "Czat");
tmp.Add("btn-order of battle", "Porządek bitwy");
tmp.Add("btn-policies", "Polityka");
// Resource bar tooltips.
tmp.Add("tooltip-available manpower", "Dostępna siła robocza");
tmp.Add("tooltip-current player", "Gracz grający teraz");
tmp.Add("tooltip-money amount", "Ilość pieniędzy gracza");
tmp.Add("tooltip-date", "Data w bieżącym ruchu");
tmp.Add("tooltip-turns", "Liczba rozegranych tur. Numer bieżącej tury");
tmp.Add("tooltip-weather", "Szansa na złe warunki pogodowe w następnej turze");
tmp.Add("tooltip-victory points", "Kontrolowane punkty zwycięstwa / Łączna liczba punktów zwycięstwa na mapie");
// Manpower summary labels.
tmp.Add("txt-manpower summary", "Podsumowanie siły roboczej");
// Starts with a space and a parenthesis so it can follow another value on the same line. The
// "-50%" figure is text only.
tmp.Add("txt-manpower no war penalty", " (-50% ponieważ nie jesteś na wojnie)");
tmp.Add("txt-max manpower", "Maksymalna: ");
tmp.Add("txt-available manpower", "Dostępna: ");
tmp.Add("txt-fielded manpower", "Zaangażowana: ");
tmp.Add("txt-ground forces", "Siły lądowe: ");
tmp.Add("txt-air forces", "Siły powietrzne: ");
tmp.Add("txt-naval forces", "Siły morskie: ");
// Starts with a space and ends with an ellipsis, so it reads after a player name.
tmp.Add("txt-AI playing", " gra...");
// Diplomacy screen labels.
tmp.Add("txt-diplomacy", "Dyplomacja");
tmp.Add("txt-ideology", "Ideologia");
tmp.Add("txt-faction", "Frakcja");
tmp.Add("txt-money lend lease", "Pożyczka pieniędzy");
tmp.Add("txt-status", "Status");
tmp.Add("txt-wars", "Wojny");
tmp.Add("txt-funds", "środki");
tmp.Add("txt-alliances", "Sojusze");
tmp.Add("txt-truces", "Rozejmy");
// Diplomacy input placeholders.
tmp.Add("inpt-enter faction name", "Wprowadź nazwę frakcji...");
tmp.Add("inpt-enter amount", "Wprowadź ilość...");
tmp.Add("btn-create join faction", "Utwórz / Dołącz do frakcji");
tmp.Add("btn-create join", "Utwórz / Dołącz");
tmp.Add("btn-send", "Wyślij");
// Diplomacy action tooltips.
tmp.Add("tooltip-declare war", "Ogłoszenie wojny");
tmp.Add("tooltip-invite to faction", "Zaproszenie do frakcji");
tmp.Add("tooltip-expulse from faction", "Wydalenie z frakcji");
// Leading-space fragment for a turn count.
tmp.Add("info-turns", " tury");
// Leading and trailing spaces both matter here.
tmp.Add("info-sent you money", " wysłał ci ");
// Message split into numbered keys "1" and "2". Part 1 ends with a space so an amount can follow.
tmp.Add("info-going to war not enough funds 1", "Obecnie masz rozejm z tym graczem. Aby go zerwać, będziesz musiał zapłacić ");
tmp.Add("info-going to war not enough funds 2", "Obecnie nie masz wystarczająco dużo środków.");
tmp.Add("info-future cost", "To cię będzie kosztować: ");
tmp.Add("info-are you sure war", "Czy na pewno chcesz to zrobić?");
// Begins with a comma so it can continue a preceding phrase.
tmp.Add("info-diplomacy confirmation", ", czy na pewno?");
// Cost prompts ending in ": ".
tmp.Add("info-make peace cost", "Aby zawrzeć pokój z tym krajem, musisz zapłacić: ");
tmp.Add("info-confirmation invite cost", "Czy na pewno chcesz zaprosić tego gracza do swojego sojuszu? Będzie to kosztować: ");
// Ends with a space so a target name can follow.
tmp.Add("info-confirmation war", "Czy na pewno chcesz wypowiedzieć wojnę ");
tmp.Add("info-you have a truce", "Obecnie masz rozejm z ");
tmp.Add("info-going to war cost", "Rozpoczęcie wojny teraz będzie kosztować cię ");
// Diplomacy errors.
tmp.Add("error-empty faction", "Wybrana nazwa frakcji jest nieprawidłowa.");
tmp.Add("error-need to be neutral", "Musisz być neutralny, aby dołączyć do tej frakcji.");
// Ends with ": " so a duration can follow.
tmp.Add("error-faction change limit", "Nie możesz zmieniać frakcji przez kolejne: ");
tmp.Add("error-invite to alliance while neutral", "Nie możesz zawierać sojuszy będąc neutralnym. Proszę dołączyć lub utworzyć frakcję.");
tmp.Add("error-invite alliance human", "Nie możesz zawierać sojuszy z graczem ludzkim. Gracz ludzki musi dołączyć ręcznie.");
tmp.Add("error-invite alliance", "Nie możesz zawierać sojuszy z tym krajem.");
tmp.Add("error-invite alliance vanquished", "Nie możesz zaprosić gracza, który został pokonany.");
tmp.Add("error-diplomacy not enough funds", "Nie masz wystarczająco dużo środków, aby wykonać tę akcję.");
tmp.Add("error-not enough funds invite", "Nie masz wystarczająco dużo środków. Wymagane środki: ");
// "LUB" is stored in capitals.
tmp.Add("txt-or", "LUB");
// Objective lines begin with "- " inside the value to form a visual list.
tmp.Add("txt-capture all major vps", "- Zdobyj wszystkie ważne punkty zwycięstwa.");
tmp.Add("txt-capture all vps", "- Zdobyj wszystkie punkty zwycięstwa.");
tmp.Add("txt-defend tiles", "- Utrzymaj i chron te tereny: ");
tmp.Add("txt-capture tiles", "- Zajmij i utrzymaj następujące pola: ");
tmp.Add("txt-bomb tiles", "- Bombarduj terytoria przeciwnika: ");
tmp.Add("txt-deal damage", "- Zadaj obrażenia wrogiemu: ");
tmp.Add("txt-recieve little damage", "- Otrzymaj jak najmniej obrażeń.");
tmp.Add("txt-protect tiles", "- Chron swoje terytoria przed bombardowaniem przeciwnika.");
// Ends with ": " so a turn number can follow.
tmp.Add("txt-do either before turn", "Wykonaj jedno z poniższych przed turą: ");
tmp.Add("txt-protect units", "- Chronione jednostki: ");
tmp.Add("txt-destroy units", "- Zniszczone jednostki: ");
// Confirmation and action banners. The action texts end with exclamation marks.
tmp.Add("confirmation-overrun", "Przejdź do przełamania wroga?");
tmp.Add("action-retreat", "Wycofaj się!");
tmp.Add("action-ambush", "Zasadzka!");
tmp.Add("action-overrun", "Przełamanie!");
tmp.Add("action-bridge destroyed", "Most zniszczony");
tmp.Add("action-disarmed mine", "Rozbrojone");
tmp.Add("action-scorched earth", "Spalone ziemia!");
// Notifications that start with a space read as the continuation of a name.
tmp.Add("notif-transferred you", " przeniósł cię ");
tmp.Add("notif-bought from you", " kupił od ciebie ");
tmp.Add("notif-you lost territory", "Straciłeś terytorium");
tmp.Add("notif-you gained territory", "Zdobyłeś terytorium");
tmp.Add("notif-player got reinforcements", "Otrzymałeś posiłki!");
tmp.Add("notif-enemy got reinforcements", "Wróg otrzymał posiłki");
tmp.Add("notif-allies got reinforcements", "Twoi sojusznicy otrzymali posiłki");
// Ends with ": " so a technology name can follow.
tmp.Add("notif-new tech", "Nowa technologia została opracowana: ");
// " został zaatakowany przez " keeps spaces on both ends so it can sit between two names.
tmp.Add("notif-was attacked", " został zaatakowany przez ");
tmp.Add("notif-out of supplies", " ma braki w zaopatrzeniu");
tmp.Add("notif-low health", " ma niskie zdrowie");
tmp.Add("notif-surrendered", " poddał się");
tmp.Add("notif-was killed", " został zabity");
tmp.Add("notif-was destroyed", " został zniszczony");
tmp.Add("notif-was shot down", " został zestrzelony");
tmp.Add("notif-was sunk", " został zatopiony");
tmp.Add("notif-detonated", " zdetonowany");
tmp.Add("notif-you ambushed", "Zasadziłeś pułapkę: ");
tmp.Add("notif-reached destination", " dotarł do celu");
tmp.Add("notif-no path found", " nie można znaleźć ścieżki do punktu docelowego");
// A two-part message with numbered keys. Part 1 ends with a space and part 2 starts and ends with
// one.
tmp.Add("notif-received funds 1", "Otrzymałeś ");
tmp.Add("notif-received funds 2", " funduszy od ");
// Country-change notices.
tmp.Add("notif-your country changed", "Twoje państwo się zmieniło. Teraz grasz jako ");
tmp.Add("notif-country change", " teraz gra jako ");
tmp.Add("notif-lost vp", " stracił punkty zwycięstwa");
// Relationship log phrases. Most have no leading space.
tmp.Add("relationship-capitulated", "Kapitulacja");
tmp.Add("relationship-war declaration", "ogłosił wojnę");
tmp.Add("relationship-new alliance", "dołączył do sojuszu z");
tmp.Add("relationship-made alliance", "zawarł sojusz z");
tmp.Add("relationship-made peace", "zawarł pokój z");
tmp.Add("relationship-joined faction", "dołączył do: ");
// A two-part phrase. Part 2 starts with a space and part 1 ends with one.
tmp.Add("relationship-support 1", "będzie wspierać ");
tmp.Add("relationship-support 2", " w ich wojnie");
tmp.Add("relationship-claim tolerance", "nie toleruje roszczeń innych do swoich roszczeń");
// Unit history labels. Those after the first two begin with a space or " : ".
tmp.Add("history-xp", "PD: ");
tmp.Add("history-rank", "Stopień: ");
tmp.Add("history-commissioned", " został zlecony.");
tmp.Add("history-captured vp", " : Zdobyte punkty zwycięstwa ");
tmp.Add("history-surrendered", " : Poddał się.");
tmp.Add("history-captured", " : Zdobyte ");
tmp.Add("history-destroyed", " : Zniszczone ");
tmp.Add("history-shot down", " : Zestrzelone ");
tmp.Add("history-sank", " : Zatopione ");
tmp.Add("history-bombed", " : Zbombardowane ");
tmp.Add("history-bombed airfield", " : Zbombardowane lotnisko.");
tmp.Add("history-bombed bridge", " : Zbombardowany most.");
tmp.Add("history-updated", " : Zaktualizowane.");
tmp.Add("history-upgraded", " : Ulepszone.");
tmp.Add("history-upgraded to", " : Ulepszone do ");
tmp.Add("history-downgraded", " : Zdegradowane.");
tmp.Add("history-downgraded to", " : Zdegradowane do ");
// The last history phrase, starting with a space.
tmp.Add("history-got hero", " został odznaczony za swoją odwagę.");
// Store and purchase labels.
tmp.Add("txt-HQ points", "Punkty dowodzenia: ");
tmp.Add("txt-statistics", "Statystyki");
tmp.Add("txt-basket", "Koszyk");
tmp.Add("txt-cost", "Koszt");
tmp.Add("txt-total", "Razem: ");
tmp.Add("txt-used from", "Użyte z: ");
// The limit banner is stored in capitals.
tmp.Add("txt-unit limit reached", "LIMIT OSIĄGNIĘTY");
// Upgrade and core-unit buttons.
tmp.Add("btn-update unit", "Aktualizuj");
tmp.Add("btn-upgrade unit", "Ulepsz");
tmp.Add("btn-downgrade unit", "Zdegradować");
tmp.Add("btn-buy all units", "Kup wszystko");
tmp.Add("btn-make core unit", "Utwórz jednostkę podstawową");
tmp.Add("btn-remove core unit", "Usuń jednostkę podstawową");
// Location rules for upgrades, listed after a colon inside each value.
tmp.Add("info-cannot upgrade plane", "Ta jednostka może być ulepszana tylko na: lotnisku, polu wsparcia");
tmp.Add("info-cannot upgrade ship", "Ta jednostka może być ulepszana tylko w: porcie, polu wsparcia");
tmp.Add("info-cannot upgrade heavy", "Ta jednostka może być ulepszana tylko w: dużym mieście, fabryce, polu wsparcia");
tmp.Add("info-cannot upgrade regular", "Ta jednostka może być ulepszana tylko w: miastach (średnich i dużych), porcie, fabryce, polu wsparcia");
// The cost increase of 100 appears here only as text.
tmp.Add("info-now a core unit", "Ta jednostka jest teraz jednostką podstawową. Koszt wzrósł o 100.");
tmp.Add("info-no longer core unit", "Ta jednostka nie jest już jednostką podstawową.");
// Purchase and upgrade errors.
tmp.Add("error-cannot be core unit", "Ta jednostka nie może być jednostką podstawową.");
tmp.Add("error-unit production date", "BŁĄD daty produkcji jednostki: ");
tmp.Add("error-unit already in basket", "Ta jednostka znajduje się już w koszyku");
// Ends with a space so a unit name or count can follow.
tmp.Add("error-unit purchase limit reached", "Osiągnąłeś limit zakupu tej jednostki ");
tmp.Add("error-purchase not enough money", "Nie masz wystarczająco funduszy, aby dokonać zakupu.");
tmp.Add("error-purchase not enough manpower", "Nie masz wystarczająco siły roboczej, aby dokonać zakupu.");
tmp.Add("error-purchase not enough hq points", "Nie masz wystarczająco punktów dowodzenia, aby dokonać zakupu.");
tmp.Add("error-exceeding core unit limit", "Przekraczasz limit jednostek podstawowych, które możesz posiadać.");
tmp.Add("error-upgrade not enough money", "Nie masz wystarczająco funduszy, aby dokonać ulepszenia.");
tmp.Add("error-upgrade not enough manpower", "Nie masz wystarczająco siły roboczej, aby dokonać ulepszenia.");
tmp.Add("error-no upgrade into", "Nie wybrałeś, na co chcesz ulepszyć swoją jednostkę.");
// The limit of two weapon sets appears only as text.
tmp.Add("error-planes two options max", "Samolot nie może przenosić więcej niż 2 zestawów uzbrojenia.");
tmp.Add("error-cannot delete kill goal", "Nie możesz usunąć jednostki, która jest celem zadania.");
// Deployment rule tooltips. "heavy" and "default" carry the same text under separate keys.
tmp.Add("tooltip-deploy rule heavy", "Zasady rozmieszczenia: w dowolnym obszarze miejskim");
tmp.Add("tooltip-deploy rule default", "Zasady rozmieszczenia: w dowolnym obszarze miejskim");
tmp.Add("tooltip-deploy rule heavies", "Zasady rozmieszczenia: w dużych miastach lub fabrykach");
tmp.Add("tooltip-deploy rule missiles", "Zasady rozmieszczenia: na polach startowych");
tmp.Add("tooltip-deploy rule buildings", "Zasady rozmieszczenia: wokół inżynierów");
tmp.Add("tooltip-deploy rule ships", "Zasady rozmieszczenia: wokół portów");
tmp.Add("tooltip-deploy rule naval mines", "Zasady rozmieszczenia: wokół niszczycieli");
tmp.Add("tooltip-deploy rule carrier planes", "Zasady rozmieszczenia: na lotniskach lub na lotniskowcach");
tmp.Add("tooltip-deploy rule catapult planes", "Zasady rozmieszczenia: na lotniskach lub na okrętach wyposażonych w katapultę do samolotów");
tmp.Add("tooltip-deploy rule default planes", "Zasady rozmieszczenia: na lotniskach");
// Hot-seat handover texts. The long value uses "\n\n" for a paragraph break.
tmp.Add("txt-next human player playing", "Następny człowiek grający to: ");
tmp.Add("txt-more 1 human game", "Ten panel pojawi się, gdy będzie więcej niż 1 gracz ludzki. Służy on do ukrywania jednostek i terytoriów przed innym graczem.\n\nTeraz jest czas, aby zapisać grę i przekazać ją swojemu przyjacielowi.");
tmp.Add("btn-start my turn", "Rozpocznij moją turę");
// Policy screen labels.
tmp.Add("txt-policies", "Polityki");
tmp.Add("txt-hq cost", "Koszt punktów SZW: ");
tmp.Add("info-confirmation remove policy", "Czy na pewno chcesz wyłączyć ");
// The "+5" per turn and the cap of 100 are text. The same figures are repeated in "tooltip-HQ
// points info" further down, so both values should be edited together to stay consistent.
tmp.Add("tooltip-hq points", "Punkty Dowództwa (punkty SZW) zdobywane są co turę (+5). Limit wynosi 100.");
tmp.Add("error-not enough hq points", "Nie masz wystarczającej liczby punktów SZW, aby włączyć tę politykę.");
// Policy category headings.
tmp.Add("txt-doctrines", "Doktryny");
tmp.Add("txt-military tactics", "Taktyka wojskowa");
tmp.Add("txt-units production", "Produkcja jednostek");
tmp.Add("txt-infrastructures", "Infrastruktura");
tmp.Add("txt-economy", "Gospodarka");
tmp.Add("txt-conscription", "Powszechna służba wojskowa");
tmp.Add("txt-occupation", "Okupacja");
// Each policy has two keys, "polname-" plus a name and "poldescr-" plus the same name. The shared
// suffix must match exactly, including capitals and spaces.
tmp.Add("polname-Efficient workers", "Efektywni pracownicy");
tmp.Add("poldescr-Efficient workers", "+50% szybkość naprawy zniszczonych pól.");
tmp.Add("polname-Minimized destruction", "Zminimalizowana destrukcja");
tmp.Add("poldescr-Minimized destruction", "+50% więcej dochodów zniszczonych pól.");
tmp.Add("polname-Magnetic mines", "Magnetyczne miny");
tmp.Add("poldescr-Magnetic mines", "+15% obrażeń minom morskim.");
tmp.Add("polname-Improved RADARs", "Ulepszone RADARY");
tmp.Add("poldescr-Improved RADARs", "+50% zasięg wszystkich RADARÓW.");
tmp.Add("polname-Improved hospitals", "Ulepszone szpitale");
tmp.Add("poldescr-Improved hospitals", "+100% szybkość leczenia.");
// Production-focus policies each state a 25% cost cut on one unit class.
tmp.Add("polname-Infantry production focus", "Koncentracja na produkcji piechoty");
tmp.Add("poldescr-Infantry production focus", "-25% koszt jednostek piechoty.");
tmp.Add("polname-Armoured production focus", "Koncentracja na produkcji czołgów");
tmp.Add("poldescr-Armoured production focus", "-25% koszt jednostek pancernych.");
tmp.Add("polname-Air production focus", "Koncentracja na produkcji lotniczej");
tmp.Add("poldescr-Air production focus", "-25% koszt jednostek lotniczych.");
tmp.Add("polname-Guns production focus", "Koncentracja na produkcji broni");
tmp.Add("poldescr-Guns production focus", "-25% koszt jednostek przeciwlotniczych, przeciwpancernych i artylerii.");
tmp.Add("polname-Naval production focus", "Koncentracja na produkcji okrętów");
tmp.Add("poldescr-Naval production focus", "-25% koszt jednostek morskich.");
// Recruitment-boost policies each state a 50% time cut on one unit class.
tmp.Add("polname-Infantry recruitment boost", "Wzmocnienie rekrutacji piechoty");
tmp.Add("poldescr-Infantry recruitment boost", "-50% czasu rekrutacji piechoty.");
tmp.Add("polname-Armoured recruitment boost", "Wzmocnienie rekrutacji czołgów");
tmp.Add("poldescr-Armoured recruitment boost", "-50% czasu budowy jednostek pancernych.");
tmp.Add("polname-Air recruitment boost", "Wzmocnienie rekrutacji lotnictwa");
tmp.Add("poldescr-Air recruitment boost", "-50% czasu budowy jednostek lotniczych.");
tmp.Add("polname-Guns recruitment boost", "Wzmocnienie rekrutacji broni");
tmp.Add("poldescr-Guns recruitment boost", "-50% czasu budowy jednostek przeciwlotniczych, przeciwpancernych i artylerii.");
tmp.Add("polname-Naval recruitment boost", "Wzmocnienie rekrutacji okrętów");
tmp.Add("poldescr-Naval recruitment boost", "-50% czasu budowy jednostek morskich.");
tmp.Add("polname-Efficient modernization", "Efektywna modernizacja");
tmp.Add("poldescr-Efficient modernization", "-25% kosztu ulepszeń.");
// A multi-line description. Each "\n" starts a new line in the displayed text.
tmp.Add("polname-Blitzkrieg", "Blitzkrieg");
tmp.Add("poldescr-Blitzkrieg", "Tylko w ofensywie:\nCzołgi i jednostki zmechanizowane: +20% obrażeń.\nSamoloty wsparcia CAS: +20% obrażeń.\n+100% koszt amunicji i paliwa dla czołgów, jednostek zmechanizowanych/motorowozów, samolotów CAS.");
tmp.Add("polname-Shore bombardment", "Bombardowanie brzegów");
tmp.Add("poldescr-Shore bombardment", "+20% obrażeń wszystkim okrętom przeciw celom naziemnym.");
// Description with four lines, including a trailing space before one "\n".
tmp.Add("polname-Artillery barrage", "Barrage artylerii");
tmp.Add("poldescr-Artillery barrage", "+20% obrażeń dla wszystkich jednostek artyleryjskich.\n+50% zadanej wyczerpania.\n+300% kosztów amunicji dla zaopatrzenia artyleryjskiego. \n+100% kosztów naprawy artylerii.");
tmp.Add("polname-Human wave", "Ludzka fala");
tmp.Add("poldescr-Human wave", "Piechota: +30% obrażeń, jeśli poziom jednostki jest niższy niż 3.\n100% wzrost kosztów leczenia jednostek piechoty.");
tmp.Add("polname-Organized defense", "Obrona zorganizowana");
tmp.Add("poldescr-Organized defense", "-20% obrażeń zadawanych przez wszystkie jednostki atakujące ciebie.\n50% spowolnienie prędkości podczas kopania.");
// A policy with a benefit and a cost, each on its own line.
tmp.Add("polname-Winter equipment", "Wyposażenie zimowe");
tmp.Add("poldescr-Winter equipment", "Anuluje zimowe wyniszczenie wszystkich jednostek naziemnych.\n5% wzrost kosztów podczas zakupu nowych jednostek lądowych.");
tmp.Add("polname-All weather", "Walka we wszystkich warunkach");
tmp.Add("poldescr-All weather", "Jednostki lotnicze mogą prowadzić ataki podczas złej pogody z karą -50% obrażeń.");
tmp.Add("polname-Organized supply lines", "Zorganizowane linie zaopatrzenia");
tmp.Add("poldescr-Organized supply lines", "+50% dostaw dotrze do jednostki.");
tmp.Add("polname-No step back", "Bez kroku wstecz");
tmp.Add("poldescr-No step back", "Jednostki nie będą się już wycofywać.");
// Combat bonus policies. Most state a flat 30% or 20% figure.
tmp.Add("polname-Wolfpack", "Wilcza banda");
tmp.Add("poldescr-Wolfpack", "+30% obrażeń wszystkim okrętom podwodnym przeciw celom morskim.");
tmp.Add("polname-Air supremacy", "Nadprzewaga powietrzna");
tmp.Add("poldescr-Air supremacy", "+20% obrażeń wszystkim jednostkom powietrznym.");
// Economy and command policies.
tmp.Add("polname-Good diplomats", "Dobrzy dyplomaci");
tmp.Add("poldescr-Good diplomats", "-30% koszt przeprowadzania działań dyplomatycznych.");
tmp.Add("polname-Improved HQ", "Ulepszony sztab");
tmp.Add("poldescr-Improved HQ", "+30% zasięgu generałów.");
tmp.Add("polname-Careful planning", "Staranne planowanie");
tmp.Add("poldescr-Careful planning", "+1 akcja ruchu dla wszystkich jednostek naziemnych.");
tmp.Add("polname-Cheap supplies", "Tanie zaopatrzenie");
tmp.Add("poldescr-Cheap supplies", "-50% kosztów zaopatrzenia.");
tmp.Add("polname-Better scientists", "Lepsze naukowcy");
tmp.Add("poldescr-Better scientists", "-30% czasu badawczego.");
tmp.Add("polname-Lessons of war", "Lekcje wojny");
tmp.Add("poldescr-Lessons of war", "+1 punkt doświadczenia za każdym razem, gdy jednostka zdobywa punkty doświadczenia.");
tmp.Add("polname-War experience", "Doświadczenie wojenne");
tmp.Add("poldescr-War experience", "Bohaterowie mogą być odblokowani o jeden poziom wcześniej.");
// Policies whose descriptions pair a bonus with an upkeep or cost penalty on separate lines.
tmp.Add("polname-Superior bombing protection", "Doskonała ochrona przed bombardowaniami");
tmp.Add("poldescr-Superior bombing protection", "+30% obrażeń dla samolotów z przeciwlotniczą obroną.\n+100% koszt utrzymania dla wszystkich jednostek przeciwlotniczych.");
tmp.Add("polname-Better shovels", "Lepsze łopaty");
tmp.Add("poldescr-Better shovels", "+2 do maksymalnego umocnienia.\n50% spowolnienie prędkości podczas kopania.");
tmp.Add("polname-Camouflage", "Maskowanie");
tmp.Add("poldescr-Camouflage", "-10% obrażeń podczas ataku.\n+30% obrażeń podczas zasadzki wrogich jednostek.\n5% wzrost kosztów podczas zakupu nowych jednostek lądowych.");
tmp.Add("polname-Magnetic grenades", "Granaty magnetyczne");
tmp.Add("poldescr-Magnetic grenades", "+30% obrażeń od piechoty do jednostek pancernych.");
tmp.Add("polname-Armoured skirts", "Pancerne spódnice");
tmp.Add("poldescr-Armoured skirts", "-30% obrażeń od piechoty na twoje jednostki pancerne.\n+5% wzrost kosztów dla wszystkich nowo zakupionych jednostek pancernej.");
tmp.Add("polname-Landing experts", "Ekspert w lądowaniach");
tmp.Add("poldescr-Landing experts", "+30% obrażeń podczas lądowania.");
// Four terrain policies with the same 30% figure and sentence structure, differing only in the
// terrain word.
tmp.Add("polname-Urban tactics", "Taktyka miejska");
tmp.Add("poldescr-Urban tactics", "+30% obrażeń jednostkom naziemnym w walce na miejskich polach.");
tmp.Add("polname-Desert rats", "Pustynne szczury");
tmp.Add("poldescr-Desert rats", "+30% obrażeń jednostkom naziemnym w walce na pustynnych polach.");
tmp.Add("polname-Forest tactics", "Taktyka leśna");
tmp.Add("poldescr-Forest tactics", "+30% obrażeń jednostkom naziemnym w walce na leśnych polach.");
tmp.Add("polname-Winter soldiers", "Zimowi żołnierze");
tmp.Add("poldescr-Winter soldiers", "+30% obrażeń jednostkom naziemnym w walce na śnieżnych polach.");
// The three-turn duration is text only.
tmp.Add("polname-Scorched earth", "Spalona ziemia");
tmp.Add("poldescr-Scorched earth", "Kiedy wróg zdobędzie jedno z twoich punktów zwycięstwa,\njest on natychmiast palony i nie do użytku przez 3 tury.");
// Mobilization ladder. Income rises 5, 10, 15 and 25% across the four levels, matched by the same
// cuts to village manpower and research speed. The upper two also cost one and two HQ points per
// turn.
tmp.Add("polname-Early mobilization", "Wczesna mobilizacja");
tmp.Add("poldescr-Early mobilization", "+5% dochodów.\n-5% zapotrzebowania na siłę roboczą z wiosek.\n-5% prędkości badawczej.");
tmp.Add("polname-Partial mobilization", "Częściowa mobilizacja");
tmp.Add("poldescr-Partial mobilization", "+10% dochodów.\n-10% zapotrzebowania na siłę roboczą z wiosek.\n-10% prędkości badawczej.");
tmp.Add("polname-War economy", "Gospodarka wojenna");
tmp.Add("poldescr-War economy", "+15% dochodów.\n-15% zapotrzebowania na siłę roboczą z wiosek.\n-15% prędkości badawczej.\n-1 punkty kwatery głównej co turę.");
tmp.Add("polname-Total mobilization", "Mobilizacja totalna");
tmp.Add("poldescr-Total mobilization", "+25% dochodów.\n-25% zapotrzebowania na siłę roboczą z wiosek.\n-25% prędkości badawczej.\n-2 punkty kwatery głównej co turę.");
// Conscription ladder. Recruitable population rises 10, 20 and 30% while level-1 damage falls 5,
// 10 and 15%.
tmp.Add("polname-War conscription", "Powszechna służba wojskowa wojenna");
tmp.Add("poldescr-War conscription", "+10% dostępnej populacji do rekrutacji.\n-5% obrażeń zadawanych przez jednostki na poziomie 1.");
tmp.Add("polname-Forced conscription", "Powszechna służba wojskowa przymusowa");
tmp.Add("poldescr-Forced conscription", "+20% dostępnej populacji do rekrutacji.\n-10% obrażeń zadawanych przez jednostki na poziomie 1.");
tmp.Add("polname-Scraping the barrel", "Dno beczki");
tmp.Add("poldescr-Scraping the barrel", "+30% dostępnej populacji do rekrutacji.\n-15% obrażeń zadawanych przez jednostki na poziomie 1.");
// Occupation approaches. Each description lists partisan rate, available population and production
// from occupied land.
tmp.Add("polname-Balanced approach", "Zrównoważone podejście");
tmp.Add("poldescr-Balanced approach", "-15% współczynnik występowania partyzantów.\n+15% dostępnej populacji w okupowanych terytoriach.\n+15% produkcji z zajętych terytoriów.");
tmp.Add("polname-Aggressive approach", "Agresywne podejście");
tmp.Add("poldescr-Aggressive approach", "-30% współczynnik występowania partyzantów.\n+8% dostępnej populacji w okupowanych terytoriach.\n+8% produkcji z zajętych terytoriów.");
tmp.Add("polname-Secret police", "Tajna policja");
tmp.Add("poldescr-Secret police", "-50% współczynnik występowania partyzantów.\n+5% dostępnej populacji w okupowanych terytoriach.\n+5% produkcji z zajętych terytoriów.");
tmp.Add("polname-Forced labor", "Przymusowa praca");
tmp.Add("poldescr-Forced labor", "+30% współczynnik występowania partyzantów.\n+5% dostępnej populacji w okupowanych terytoriach.\n+30% produkcji z zajętych terytoriów.");
// Policy name key.
tmp.Add("polname-Field modifications", "Modyfikacje pola");
// Research screen texts.
tmp.Add("txt-research", "Badania");
tmp.Add("txt-research points", "Punkty badawcze: ");
tmp.Add("txt-turns to research", "Tury do badań: ");
// Research order error.
tmp.Add("error-need research all previous", "Musisz zakończyć badania wszystkich poprzednich jednostek, zanim przejdziesz do badania tej.");
// Unit panel label ending in ": ".
tmp.Add("txt-health", "Zdrowie: ");
tmp.Add("tooltip-redeploy unit", "Przesuń jednostkę. Jednostka zostanie odesłana do rezerwy i będziesz mógł ją przenieść gdzie indziej po pewnym czasie.");
tmp.Add("tooltip-unit auto supplies", "Zautomatyzuj proces zaopatrzenia dla tej jednostki. Na końcu każdej tury jednostka będzie automatycznie starała się uzyskać potrzebne zaopatrzenie.");
// The 50% refund, scaled by health, is stated only in the text.
tmp.Add("tooltip-disband unit", "Rozwiązanie jednostki. Otrzymasz 50% wartości jednostki, skalowanej według jej obecnego poziomu zdrowia.");
// Order-of-battle filter toggles.
tmp.Add("tggl-auto resupply for all", "Automatyczne zaopatrzenie dla wszystkich jednostek w kategorii");
tmp.Add("tggl-sort by low health", "Sortuj według niskiego zdrowia");
tmp.Add("tggl-sort by upkeep cost", "Sortuj według kosztów utrzymania");
tmp.Add("tggl-sort by core unit", "Tylko jednostki podstawowe");
tmp.Add("tggl-auto supplies", "Automatyczne zaopatrzenie");
// Order-of-battle category names, prefixed "oob-".
tmp.Add("oob-all", "Wszystkie");
tmp.Add("oob-infantry", "Piechota");
tmp.Add("oob-tanks", "Czołgi");
tmp.Add("oob-antitanks", "Przeciwpancerne");
tmp.Add("oob-artillery", "Artyleria");
tmp.Add("oob-antiair", "Przeciwlotnicze");
tmp.Add("oob-fighters", "Myśliwce");
tmp.Add("oob-light bombers", "Lekkie bombowce");
tmp.Add("oob-heavy bombers", "Ciężkie bombowce");
tmp.Add("oob-ships", "Okręty");
tmp.Add("oob-buildings", "Budynki");
// Unit management errors.
tmp.Add("error-transfer unit no aps", "Nie możesz przenieść jednostki, która wykonała działania w trakcie swojej tury.");
tmp.Add("error-disband unit enemies around", "Nie możesz rozwiązać oddziału, gdy są wokół niego wrogowie.");
tmp.Add("error-redeploy unit enemies around", "Nie możesz przemieszczać oddziału, gdy są wokół niego wrogowie.");
// End-of-game statistics labels.
tmp.Add("txt-total units destroyed", "Całkowita liczba zniszczonych jednostek");
tmp.Add("txt-total units lost", "Całkowita liczba utraconych jednostek");
tmp.Add("txt-total units fielded", "Całkowita liczba wystawionych jednostek");
tmp.Add("txt-total money spent", "Całkowite wydatki");
tmp.Add("txt-total money earned", "Całkowite dochody");
tmp.Add("txt-total army size", "Rozmiar armii");
tmp.Add("txt-total controlled vps", "Kontrolowane punkty zwycięstwa");
tmp.Add("txt-total infantry amount", "Liczba piechoty");
tmp.Add("txt-total tanks amount", "Liczba czołgów");
tmp.Add("txt-total planes amount", "Liczba samolotów");
tmp.Add("txt-total ships amount", "Liczba okrętów");
tmp.Add("txt-total artillery amount", "Liczba artylerii");
tmp.Add("txt-total fielded manpower", "Liczba dostępnej siły roboczej");
tmp.Add("txt-total income", "Dochód");
// Victory and defeat banners.
tmp.Add("txt-victory", "Zwycięstwo!");
tmp.Add("txt-defeat", "Porażka...");
tmp.Add("txt-xp", "PD");
tmp.Add("txt-you captured", "Zdobyłeś ");
// Starts with a space and ends with "+", so a count precedes it and a number follows.
tmp.Add("txt-X secondary objectives", " drugorzędny cel(y): +");
tmp.Add("txt-scenario completion", "- Ukończyłeś scenariusz: +");
// XP bonus lines. Each states "+5 PD" in its own text.
tmp.Add("txt-no units loss", "- Nie straciłeś żadnych jednostek: +5 PD");
tmp.Add("txt-lost 5 units or less", "- Straciłeś 5 jednostek lub mniej: +5 PD");
tmp.Add("txt-won in hard", "- Wygrałeś scenariusz na poziomie trudnym: +5 PD");
tmp.Add("txt-won in under 30 turns", "- Wygrałeś w mniej niż 30 tur: +5 PD");
// Time and rank summary labels ending in ": ".
tmp.Add("txt-time complete scenario", "Czas na ukończenie scenariusza: ");
tmp.Add("txt-commander rank overview", "Twój stopień jako dowódca to: ");
tmp.Add("txt-commander xp overview", "Twój PD jako dowódca to: ");
// Campaign progress messages.
tmp.Add("txt-choice campaign", "Wygląda na to, że musisz podjąć decyzję, gdzie zostaną rozmieszczone twoje siły.");
tmp.Add("txt-campaign core units tip", "Porada: Im wyższy twój stopień, tym więcej podstawowych jednostek możesz mieć pod swoim dowództwem.");
tmp.Add("txt-final campaign scenario", "To był ostatni scenariusz kampanii. Dobra robota, generał! Wygrałeś wojnę!");
tmp.Add("txt-next rank progress", "Postęp do następnego stopnia: ");
// Statistics view buttons.
tmp.Add("btn-visualize data", "Wizualizacja danych");
tmp.Add("btn-swap graph view", "Zmień widok: Słupki / Wykres");
// Map editor texts resume here.
tmp.Add("txt-coordinates", "Współrzędne: ");
// Confirmation questions.
tmp.Add("txt-confirmation remove all units", "Jesteś pewien/a, że chcesz to zrobić?");
tmp.Add("txt-confirmation quit to main menu", "Jesteś pewien/a, że chcesz wrócić do menu głównego?");
// Editor input placeholders.
tmp.Add("inpt-enter scenario name", "Podaj nazwę swojego scenariusza");
tmp.Add("inpt-enter scenario text", "Napisz tutaj swój tekst...");
tmp.Add("inpt-enter city name", "Nadaj tej kafelce nazwę...");
tmp.Add("inpt-enter unit custom name", "Nadaj tej jednostce niestandardową nazwę...");
tmp.Add("inpt-enter original country owner", "Podaj oryginalnego właściciela kraju...");
// Editor buttons for scenario texts and map tools.
tmp.Add("btn-edit intro text", "Edytuj tekst wprowadzenia");
tmp.Add("btn-edit victory text", "Edytuj tekst zwycięstwa");
tmp.Add("btn-edit defeat text", "Edytuj tekst porażki");
tmp.Add("btn-hide show UI", "Ukryj / Pokaż UI");
tmp.Add("btn-spawn units in vps", "Wstaw jednostki w Punktach Zwycięstwa");
tmp.Add("btn-spawn garrisons in vps", "Wstaw garnizony w Punktach Zwycięstwa");
tmp.Add("btn-is map ready", "Sprawdź błędy na mapie");
tmp.Add("btn-generate roads", "Generuj drogi");
tmp.Add("btn-remove all units", "Usuń wszystkie jednostki");
tmp.Add("btn-remove all units on vps only", "Usuń wszystkie jednostki (tylko VP)");
tmp.Add("btn-change biome", "Zmień biom");
tmp.Add("btn-count cities", "Liczba miast");
tmp.Add("btn-save", "Zapisz");
// Editor status messages.
tmp.Add("info-paratroopers grounded", "Spadochroniarze są na ziemi");
tmp.Add("info-paratroopers airborne", "Spadochroniarze są w powietrzu");
tmp.Add("info-submarine surfaced", "Okręt podwodny wynurzył się");
tmp.Add("info-submarine submerged", "Okręt podwodny zanurzył się");
tmp.Add("info-map ready to play", "Twoja mapa jest gotowa do gry!");
tmp.Add("info-successful conversion", "Pomyślnie zapisano konwersję");
tmp.Add("info-successful saving", "Mapa została pomyślnie zapisana");
// Labels ending in ": " so a number can follow.
tmp.Add("info-cities count", "Miasta na mapie: ");
tmp.Add("info-unit's level", "Poziom jednostki: ");
tmp.Add("info-no supplies start", "Brak zaopatrzenia na początku scenariusza: ");
tmp.Add("info-no entrenchment start", "Brak okopów na początku scenariusza: ");
// Editor validation errors.
tmp.Add("error-invalid player count", "Scenariusz nie może mieć mniej niż dwóch graczy.");
tmp.Add("error-invalid input resize", "Jedna z wprowadzonych liczb jest nieprawidłowa.");
tmp.Add("error-no player selected", "Musisz najpierw wybrać gracza");
tmp.Add("error-locked file", "Ten plik zapisu został zablokowany. Nie można go edytować. Wróć teraz do menu głównego...");
tmp.Add("error-invalid spawn tile ship", "Statek nie może być zespawnowany na lądzie.");
tmp.Add("error-invalid spawn tile train", "Pociąg musi być zespawnowany na kafelce kolejowej.");
tmp.Add("error-invalid spawn tile busy", "Miejsce na tej kafelce jest już zajęte.");
tmp.Add("error-invalid spawn unit type", "Jednostki na kafelkach mogą być tworzone tylko w trakcie działania gry. Używaj zwykłych kafelków podczas korzystania z edytora map.");
// These start with a space so an event or player name comes first.
tmp.Add("error-event not properly set up", " nie został właściwie skonfigurowany. Proszę przejrzyj jego ustawienia.");
tmp.Add("error-player missing vp", " nie posiada punktu zwycięstwa na początek gry.");
tmp.Add("error-player without faction", " nie ma ustawionej frakcji.");
tmp.Add("error-player without country", " nie ma ustawionego kraju.");
// Editor tooltips.
tmp.Add("tooltip-import overlay", "Importuj nakładkę");
tmp.Add("tooltip-save as", "Zapisz mapę jako");
// The brush shortcut is described in the text only.
tmp.Add("tooltip-brush size", "Aby dostosować rozmiar pędzla, przytrzymaj klawisz CTRL i użyj rolki myszy.");
tmp.Add("tooltip-spawn units in vps", "Wstaw regularną piechotę do wszystkich Punktów Zwycięstwa na mapie");
tmp.Add("tooltip-spawn garrisons in vps", "Wstaw jednostki garnizonowe do wszystkich Punktów Zwycięstwa na mapie");
tmp.Add("tooltip-generate roads", "Wygeneruje drogi łączące miasta na mapie. Upewnij się, że masz kopię zapasową przed wykonaniem tej operacji.");
tmp.Add("tooltip-check map errors", "Sprawdź, czy twoja mapa jest prawidłowo skonfigurowana");
tmp.Add("tooltip-terrain randomization", "Losowo zmienia teren. Tworzy wzgórza i lasy na pustych kafelkach (Równiny). Nie nadpisuje obszarów miejskich");
tmp.Add("tooltip-reset terrain", "Resetuje teren. Usuwa wszystkie lasy i wzgórza. Obszary miejskie oraz powierzchnie wodne (morza, rzeki, jeziora) pozostają nietknięte");
tmp.Add("tooltip-remove all units", "Usunie wszystkie jednostki z mapy");
tmp.Add("tooltip-remove all units vps only", "Usunie wszystkie jednostki na mapie znajdujące się na Punktach Zwycięstwa");
tmp.Add("tooltip-tile reset all", "Resetuje wszystko na tym kafelku. Usuwa jednostki, czyści nazwę miasta, usuwa właściciela");
// Victory point editor controls.
tmp.Add("btn-hold vp", "Utrzymuj PZ - WŁ. / WYŁ.");
tmp.Add("btn-add unit level", "Poziom +1");
tmp.Add("btn-remove unit level", "Poziom -1");
tmp.Add("tooltip-circular map", "Mapa okrężna pozwala jednostkom przechodzić z jednego krańca mapy na drugi (jakby świat był okrągły). Przydatna, jeśli planujesz stworzyć mapę świata");
// Ends with "z " and a trailing space, so another term is expected after it.
tmp.Add("tooltip-hold vp", "Do użytku w połączeniu z ");
// VP tier tooltips: major, secondary and normal.
tmp.Add("tooltip-set major vp", "Ustaw kafelek jako Główny Punkt Zwycięstwa (wymagany do zdobycia zwycięstwa)");
tmp.Add("tooltip-set secondary vp", "Ustaw kafelek jako Drugi Punkt Zwycięstwa (daje dodatkowe PD w scenariuszach kampanii)");
tmp.Add("tooltip-set normal vp", "Ustaw kafelek jako Normalny Punkt Zwycięstwa");
// Unit placement tooltips.
tmp.Add("tooltip-relocate unit", "Wyślij jednostkę z powrotem do rezerwy (i usuń z mapy)");
tmp.Add("tooltip-remove all units from tile", "Usuń wszystkie jednostki z kafelka");
tmp.Add("tooltip-set unit start no supplies", "Spowoduje, że jednostka rozpocznie scenariusz bez amunicji i paliwa");
tmp.Add("tooltip-set unit start no entrenchment", "Spowoduje, że jednostka rozpocznie scenariusz bez okopów");
tmp.Add("tooltip-select player", "Wybierz gracza");
// Explains a dependency between two editor options, stated only as text.
tmp.Add("tooltip-turn limit option", "Opcja 'Limit tur' musi być ustawiona razem z 'Utrzymuj PZ'. Aby gra mogła wybrać zwycięzcę, musi być znane, które pole musi być utrzymane na końcu odliczania.");
tmp.Add("tooltip-damage to deal option", "Drużyna, która zadaje wybraną ilość obrażeń, wygrywa");
tmp.Add("tooltip-tiles to bomb option", "Gra kończy się, gdy wybrana drużyna bombarduje wybraną liczbę pól");
// The worked values are in the text: 7 adds seven days per turn and 0 stops time.
tmp.Add("tooltip-days per turn", "Tempo, w jakim upływa czas w grze. Wartość 7 oznacza, że co turę dodawane jest 7 dni. Wartość 0 oznacza, że czas się nie przesuwa");
// Campaign setting tooltips.
tmp.Add("tooltip-faction requirements win", "Wybierz, która strona musi spełnić wymagania, aby wygrać scenariusz");
tmp.Add("tooltip-swap map seasons", "Zamieni sezon na wszystkich kafelkach na mapie. Jeśli wszystkie kafelki używają grafiki letniej, będą używać grafiki zimowej i vice versa");
tmp.Add("tooltip-new rank core unit bonus", "Ile nowych miejsc na jednostki bazowe gracz otrzymuje, osiągając nowy stopień dowódcy");
tmp.Add("tooltip-base core units value", "Ile nowych miejsc na jednostki bazowe gracz zaczyna kampanię");
// The folder name 'Maps' is quoted inside the value.
tmp.Add("tooltip-convert save to scenario", "Użyj tego tylko, jeśli chcesz przekształcić plik zapisu w grywalny scenariusz (zresetuje wszystkie statystyki, liczbę tur itp.). Musi być grany potem z folderu 'Maps'");
tmp.Add("tooltip-is campaign scenario", "Używane do naśladowania kampanii w grze podstawowej. Możliwość tworzenia scenariuszy rozgałęzionych, korzystania z jednostek bazowych itp. Użyj tego, jeśli chcesz stworzyć własne kampanie");
tmp.Add("tooltip-is official scenario", "Używane tylko przez dewelopera");
tmp.Add("tooltip-disable research", "Używane do wyłączenia mechanizmów badawczych, jeśli nie chcesz, aby gracze grali z tą opcją");
tmp.Add("tooltip-disable manpower", "Używane do wyłączenia mechanizmów związanym z dostępnością siły roboczej, jeśli nie chcesz, aby gracze grali z tą opcją");
// Campaign branching tooltips.
tmp.Add("tooltip-optional", "Opcjonalne. Masz możliwość pozwolenia graczom na wybór między dwoma scenariuszami, jeśli chcesz");
tmp.Add("tooltip-mandatory campaign", "Jeśli tworzysz scenariusz kampanii, musisz tu coś napisać. Jeśli tego nie zrobisz, ten scenariusz będzie traktowany jako ostatni w kampanii");
// Scenario settings panel labels.
tmp.Add("txt-scenario settings", "Ustawienia scenariusza");
tmp.Add("txt-campaign settings", "Ustawienia kampanii");
tmp.Add("txt-resize map", "Zmiana rozmiaru mapy");
tmp.Add("txt-secondary victory conditions", "Dodatkowe warunki zwycięstwa");
tmp.Add("txt-secondary vps xp reward", "Nagroda PD za Dodatkowe PZ");
tmp.Add("txt-end scenario xp reward", "Nagroda PD za ukończenie scenariusza");
tmp.Add("txt-base core units number", "Liczba jednostek bazowych");
tmp.Add("txt-new rank core units bonus", "Bonus jednostek bazowych na nowy stopień");
// Income and limit labels.
tmp.Add("txt-fixed income", "Stałe dochody");
tmp.Add("txt-start income", "Początkowe dochody");
tmp.Add("txt-start hq points", "Punkty początkowej kwatermistrzostwa");
tmp.Add("txt-turn limit", "Limit tur");
tmp.Add("txt-damage to deal", "Obrażenia do zada");
tmp.Add("txt-tiles to bomb", "Kafelki do zbombardowania");
// Direction words.
tmp.Add("txt-up", "Góra");
tmp.Add("txt-down", "Dół");
tmp.Add("txt-left", "Lewo");
tmp.Add("txt-right", "Prawo");
// Labels for branching outcomes.
tmp.Add("txt-in case victory", "W przypadku zwycięstwa");
tmp.Add("txt-in case defeat", "W przypadku porażki");
// "<-->" is literal text inside the caption.
tmp.Add("btn-swap map seasons", "Zamień pory roku na mapie (Zima <--> Lato)");
tmp.Add("btn-edit events", "Edytuj wydarzenia");
tmp.Add("btn-campaign settings", "Otwórz ustawienia kampanii");
tmp.Add("btn-add player", "Dodaj gracza");
tmp.Add("btn-convert save to scenario", "Konwertuj zapis do scenariusza");
// Numbered branch inputs, "1" and "2", each a separate key.
tmp.Add("inpt-enter next scenario 1", "Podaj nazwę następnego scenariusza 1");
tmp.Add("inpt-enter next scenario 2", "Podaj nazwę następnego scenariusza 2");
// Scenario option toggles.
tmp.Add("tggl-circular map", "Mapa okrężna");
tmp.Add("tggl-snow in winter", "Śnieg zimą");
tmp.Add("tggl-weather disabled", "Zmiany pogody wyłączone");
tmp.Add("tggl-is campaign scenario", "Scenariusz kampanii");
tmp.Add("tggl-is official scenario", "Oficjalny scenariusz");
tmp.Add("tggl-force disable research", "Wymuś wyłączenie badań");
tmp.Add("tggl-force disable manpower", "Wymuś wyłączenie dostępności siły roboczej");
// Event editor labels.
tmp.Add("txt-events", "Wydarzenia");
tmp.Add("txt-event setup", "Konfiguracja");
tmp.Add("txt-event trigger", "Wyzwalacz");
tmp.Add("txt-event actions", "Akcje");
tmp.Add("txt-executions amount", "Wykonania");
tmp.Add("txt-chances amount", "Szanse");
tmp.Add("txt-events need set up", "Wydarzenie/-ia wymagają konfiguracji");
tmp.Add("txt-new event", "Nowe wydarzenie");
tmp.Add("txt-no player selected", "Nie wybrano gracza");
// The key reads "inpt-enter even name", and lookups must use that exact spelling.
tmp.Add("inpt-enter even name", "Podaj nazwę tego wydarzenia...");
// Event action placeholders.
tmp.Add("inpt-event turn number", "Numer tury");
tmp.Add("inpt-event action text", "Tekst...");
tmp.Add("inpt-event action hq points amount", "Ilość punktów Dowództwa...");
tmp.Add("inpt-event action target faction", "Frakcja docelowa...");
tmp.Add("inpt-event action target country", "Kraj docelowy...");
tmp.Add("inpt-event action unit level", "Poziom jednostki...");
// Captions framed with "+" characters as plain text.
tmp.Add("btn-add event", "+ Dodaj nowe wydarzenie +");
tmp.Add("btn-add action", "+ Dodaj nową akcję +");
// Event condition toggles.
tmp.Add("tggl-AI only event", "Tylko dla SI");
tmp.Add("tggl-humans only", "Tylko dla ludzi");
tmp.Add("tggl-historical focus only", "Tylko dla włączonego trybu Historii");
tmp.Add("tggl-force apply to humans", "Wymuś działanie na ludzi");
tmp.Add("tggl-if original owner only", "Tylko oryginalny właściciel");
// Empty-selection dropdown texts.
tmp.Add("drpdwn-no vps added", "Brak PKT");
tmp.Add("drpdwn-no target player", "Brak wybranego gracza");
tmp.Add("drpdwn-no target country", "Brak kraju");
tmp.Add("drpdwn-no target unit", "Brak jednostki");
// Event editor errors.
tmp.Add("error-tile does not exist", "Ten kafelek nie istnieje na mapie, proszę dwukrotnie sprawdzić wprowadzone współrzędne");
tmp.Add("error-tile already added", "Ten kafelek został już dodany");
// Event trigger names, prefixed "eventtype-". "on vp loss" and "on vps loss" are two keys with the
// same text.
tmp.Add("eventtype-on turn count reached", "Gdy liczba tur zostanie osiągnięta");
tmp.Add("eventtype-on date reached", "Gdy data zostanie osiągnięta");
tmp.Add("eventtype-on vp loss", "Gdy stracono PKT");
tmp.Add("eventtype-on vps loss", "Gdy stracono PKT");
tmp.Add("eventtype-on war declared", "Gdy ogłoszono wojnę");
tmp.Add("eventtype-on alliance made", "Gdy zawarto sojusz");
// Event action names, prefixed "eventaction-". More actions are added much later in the table,
// such as "add vp" and "set tile name".
tmp.Add("eventaction-no action", "Brak akcji");
tmp.Add("eventaction-add money", "Dodaj pieniądze");
tmp.Add("eventaction-add hq points", "Dodaj punkty Dowództwa");
tmp.Add("eventaction-faction change", "Zmiana frakcji");
tmp.Add("eventaction-capitulation", "Kapitulacja");
tmp.Add("eventaction-change vp owner", "Zmień właściciela PKT");
tmp.Add("eventaction-show message", "Pokaż wiadomość");
tmp.Add("eventaction-spawn unit", "Wczytaj jednostkę");
tmp.Add("eventaction-make peace", "Zawrzyj pokój");
tmp.Add("eventaction-make alliance", "Zawrzyj sojusz");
tmp.Add("eventaction-declare war", "Wypowiedz wojnę");
tmp.Add("eventaction-add unit reserve", "Dodaj jednostkę do rezerwy");
tmp.Add("eventaction-faction peace", "Zawrzyj pokój z frakcją");
tmp.Add("eventaction-country change", "Zmiana kraju");
tmp.Add("eventaction-destroy tile", "Zniszcz kafelek");
tmp.Add("eventaction-add player", "Dodaj gracza");
tmp.Add("eventaction-remove player", "Usuń gracza");
// Event editor tooltips.
tmp.Add("tooltip-amount of tiles change", "Ilość kafelków do dodania lub usunięcia");
tmp.Add("tooltip-executions amount", "Ile razy to wydarzenie ma być uruchomione w trakcie gry");
// The 0 to 100 range is stated only in the text.
tmp.Add("tooltip-executions chances", "Procent (%) szansy na uruchomienie tego wydarzenia. Od 0 do 100");
tmp.Add("tooltip-duplicate event", "Duplikuj wydarzenie");
tmp.Add("tooltip-duplicate action", "Duplikuj akcję");
tmp.Add("tooltip-action type", "Typ akcji");
tmp.Add("tooltip-event wrong setup", "To wydarzenie nie jest właściwie skonfigurowane");
tmp.Add("tooltip-event name", "Nazwa wydarzenia, tylko do celów organizacyjnych, nie wpływa na rozgrywkę");
tmp.Add("tooltip-event group", "Grupa wydarzenia, tylko do celów organizacyjnych, nie wpływa na rozgrywkę");
tmp.Add("tooltip-event trigger", "Rodzaj wyzwalacza wydarzenia");
tmp.Add("tooltip-historical focus only", "Wykonuj to wydarzenie tylko wtedy, gdy włączony jest tryb 'Historia'");
// A long explanation about forcing events on human players.
tmp.Add("tooltip-force apply to humans", "Niektóre wydarzenia (zmiany w dyplomacji) nie mają zastosowania, jeśli gracz jest sterowany przez SI. Włączenie tej opcji spowoduje wymuszenie wykonywania wydarzeń przez graczy ludzkich");
tmp.Add("tooltip-AI only event", "To wydarzenie zostanie wykonane tylko, jeśli graczem jest komputer");
tmp.Add("tooltip-humans only event", "To wydarzenie zostanie wykonane tylko, jeśli graczem jest człowiek");
tmp.Add("tooltip-event turn trigger", "Tura, w której wydarzenie zostaje wywołane");
tmp.Add("tooltip-event year trigger", "Rok, w którym wydarzenie zostaje wywołane");
tmp.Add("tooltip-event month trigger", "Miesiąc, w którym wydarzenie zostaje wywołane");
tmp.Add("tooltip-event day trigger", "Dzień, w którym wydarzenie zostaje wywołane");
// Coordinate and target tooltips.
tmp.Add("tooltip-event list vps trigger", "Lista PKT, które muszą zostać utracone, aby wywołać wydarzenie");
tmp.Add("tooltip-event list x coord", "Współrzędna X kafelka");
tmp.Add("tooltip-event list y coord", "Współrzędna Y kafelka");
tmp.Add("tooltip-event trigger declaring war", "Gracz deklarujący wojnę");
tmp.Add("tooltip-event trigger declared war on", "Gracz, na którym ogłoszono wojnę");
tmp.Add("tooltip-event action player target", "Gracz, na którym jest skierowane to wydarzenie");
tmp.Add("tooltip-event action country filter", "Filtr kraju dla jednostki do wczytania");
tmp.Add("tooltip-event action unit choice", "Jednostka, która zostanie wczytana");
tmp.Add("tooltip-event action money amount", "Ilość pieniędzy, które gracz otrzyma");
tmp.Add("tooltip-event action hq points amount", "Ilość punktów Dowództwa, które gracz otrzyma");
tmp.Add("tooltip-event action original owner only", "Nie będzie wykonywana akcja, jeśli właściciel PKT uległ zmianie");
tmp.Add("tooltip-event action faction", "Frakcja, która zostanie przypisana graczowi");
tmp.Add("tooltip-event action country", "Kraj, który zostanie przypisany graczowi");
// Level bounds of 1 to 5 are text. "tooltip-editor unit level" near the end repeats them as "Min =
// 1, Max = 5".
tmp.Add("tooltip-event action unit level", "Poziom jednostki do wczytania. Min: 1, Max: 5");
// Entries from here on are not grouped with the matching sections above. Placement has no effect
// on lookup, but a key repeated anywhere in the file makes Add throw during construction.
tmp.Add("Communist China", "Chiny Komunistyczne");
// Income breakdown labels.
tmp.Add("txt-income summary", "Podsumowanie dochodów");
tmp.Add("txt-upkeep summary", "Podsumowanie utrzymania");
tmp.Add("txt-base income", "Bazowy dochód: ");
tmp.Add("txt-destroyed tiles", "Zniszczone infrastruktury: ");
tmp.Add("txt-units upkeep", "Utrzymanie jednostek: ");
tmp.Add("txt-current income", "Końcowy dochód: ");
// The "(%)" is part of the label.
tmp.Add("txt-upkeep override", "Zastąpienie kosztów utrzymania (%)");
tmp.Add("tggl-upkeep", "Koszty utrzymania jednostek");
tmp.Add("tooltip-upkeep setting", "Koszty utrzymania wprowadzają stały koszt utrzymania za rozlokowane jednostki na mapie. Tworzy to miękką granicę ilości jednostek, jakie gracz może posiadać.");
// The worked example is in the text: a unit costing 300 at 5% upkeep costs 300 × 0.05 = 15 per
// turn. The value -1 disables upkeep for that unit.
tmp.Add("tooltip-upkeep units editor", "Koszt utrzymania jest obliczany na podstawie kosztu jednostki jako procentu od niego. Jeśli jednostka kosztuje 300 i ma wartość utrzymania wynoszącą 5%, koszt utrzymania wynosi 15. Jeśli chcesz wyłączyć koszty utrzymania dla konkretnej jednostki, wpisz -1.");
// Late additions: a pause binding and a permanent death toggle.
tmp.Add("kbd-pause game", "Wstrzymaj grę");
tmp.Add("tggl-permanent death", "Stała śmierć");
// A title-case English key like the terrain names, with spaces kept.
tmp.Add("Naval Convoy Route", "Trasa konwoju morskiego");
tmp.Add("eventaction-reset income", "Ustaw 0 pieniędzy");
// Map-jump bindings for each edge.
tmp.Add("kbd-jump left side map", "Przejdź do mapy po lewej stronie");
tmp.Add("kbd-jump right side map", "Przejdź do mapy po prawej stronie");
tmp.Add("kbd-jump up side map", "Przejdź do mapy z góry");
tmp.Add("kbd-jump down side map", "Przejdź do mapy z dołu");
// Placeholder for a starting health value.
tmp.Add("inpt-enter unit custom HP", "Modyfikator zdrowia na początku scenariusza...");
tmp.Add("tggl-tile building", "Powinno zamienić się w płytkę po rozmieszczeniu");
// Per the text, with 5 units bought the fifth costs its normal price plus the progressive value
// times 5.
tmp.Add("txt-progressive cost", "Koszt progresywny");
tmp.Add("tooltip-progressive cost", "Koszt dodawany do obliczonego kosztu za każdą nową zakupioną jednostkę. Jeśli zakupiono 5 jednostek, cena piątej jednostki będzie obliczana jak zwykle, a następnie na nią zostanie nałożona wartość kosztu progresywnego x5.");
// End-of-turn confirmation prompts.
tmp.Add("info-swapping confirmation", "Czy na pewno chcesz dokonać wymiany jednostek?");
tmp.Add("info-end turn research available", "Masz jeszcze dostępne punkty badawcze do wydania. Czy na pewno chcesz zakończyć teraz swój ruch?");
tmp.Add("info-end turn HQ points", "Twoje Punkty Dowodzenia są pełne, powinieneś je wykorzystać. Czy na pewno chcesz zakończyć swój ruch?");
tmp.Add("info-end turn units available", "Niektóre jednostki w twojej rezerwie są gotowe do rozmieszczenia. Czy na pewno chcesz zakończyć swój ruch?");
tmp.Add("info-unsupported campaign settings", "Niektóre ustawienia nie są obsługiwane w scenariuszach kampanii. (Koszty, Siła robocza). Czy na pewno chcesz grać z nimi włączonymi?");
// Fixed-income event actions. The second one's text ends with "(%)".
tmp.Add("eventaction-set fixed income", "Ustaw stały dochód");
tmp.Add("eventaction-set fixed income from base income", "Ustaw stały dochód na podstawie dochodu z obrotu (%)");
// Typographic quotes in the value need no escaping.
tmp.Add("tooltip-event master player", "Opcjonalna wartość „Gracz główny”. Jeśli gracz jest ustawiony tutaj, gdy wydarzenie zostanie wywołane, gra sprawdzi, czy gracz spełnia warunek „Tylko sztuczna inteligencja” lub „Tylko człowiek”. Jeśli tutaj nie jest ustawiona żadna wartość, to sprawdzane będą tylko działania zdarzeń utworzone poniżej.");
// Autosave settings. The frequency tooltip sits between the two slider labels.
tmp.Add("sldr-autosaves amount", "Ilość automatycznych zapisów");
tmp.Add("tooltip-autosaves frequency", "Jak często gra będzie wykonywać automatyczne zapisy. Nigdy, co tur, co drugi tur, itp.");
tmp.Add("sldr-autosaves frequency", "Częstotliwość automatycznych zapisów");
tmp.Add("tggl-display units levels", "Wyświetl poziom jednostki na jednostce");
// Retry prompt for file upload.
tmp.Add("info-try send file again", "Gra nie mogła wysłać pliku na serwer. Czy chcesz spróbować ponownie?");
tmp.Add("tooltip-basket slot duplicate", "Kliknij lewym przyciskiem myszy, aby zduplikować");
// Repeats the +5 per turn and the cap of 100 from "tooltip-hq points", and adds +1 for each
// captured enemy VP.
tmp.Add("tooltip-HQ points info", "Punkty dowodzenia są zdobywane w stałym tempie +5 za każdą turę. Ponadto, możesz zdobyć +1 punkt dowodzenia za każdym razem, gdy zdobędziesz punkt zwycięstwa wroga. Maksymalna liczba punktów dowodzenia wynosi 100.");
// "(1 / 2)" followed by ": ", so a size can follow.
tmp.Add("info-upload file size", "Rozpoczęcie przesyłania pliku (1 / 2) : ");
// More late event and trigger entries.
tmp.Add("eventaction-add fixed income", "Dodaj/Odejmij stały dochód");
tmp.Add("eventaction-update tile", "Aktualizacja kafelka");
tmp.Add("eventtype-on one of VPs lost", "Jeden z punktów zwycięstwa został utracony");
tmp.Add("eventtype-on unit destroyed", "Podczas niszczenia jednostki");
tmp.Add("inpt-unit ID", "ID jednostki");
// Upkeep disable option, matching the research and manpower ones added earlier.
tmp.Add("tggl-force disable upkeep", "Wymuś wyłączenie utrzymania");
tmp.Add("tooltip-disable upkeep", "Służy do wymuszenia wyłączenia mechanizmu utrzymania, jeśli nie chcesz, aby gracze grali z tym ustawieniem");
tmp.Add("info-scenario disable upkeep", "Ten scenariusz wymaga wyłączenia ustawienia 'Utrzymanie'. Zostało automatycznie wyłączone.");
// Policy pair added later, using the same polname-/poldescr- suffix rule.
tmp.Add("polname-Import focus", "Koncentracja na imporcie");
tmp.Add("poldescr-Import focus", "Anuluje karę cenową podczas zakupów od innych narodów.");
// Per the text, 0 is the default and 100 means a 1-in-100 chance, which is 1%.
tmp.Add("txt-AI purchase chance override", "Zastąpienie szansy na zakup przez SI");
tmp.Add("tooltip-AI purchase chance override", "0 to wartość domyślna i nie może być używana. Wartość używana tutaj definiuje wagę zakupu dla SI. Wartość 100 oznaczałaby szansę 1 na 100. Oznacza to 1% szansy na zakup.");
// The two description lines are joined by " \n".
tmp.Add("polname-Improved AP shells", "Ulepszone pociski przeciwpancerne");
tmp.Add("poldescr-Improved AP shells", "+30% obrażeń dla wszystkich dział przeciwpancernych przeciwko celom pancernym. \n+300% do kosztów amunicji dla dział przeciwpancernych.");
// "Biome" is kept as the value.
tmp.Add("battlepreview-biome", "Biome");
tmp.Add("battlepreview-combined arms", "Zestaw broni");
// Unit trait toggles.
tmp.Add("tggl-immune winter damage", "Odporny na zimowe uszkodzenia przez zużycie");
tmp.Add("tggl-can attack ships", "Może atakować statki");
// Confirmation questions for reserve and disband.
tmp.Add("info-confirm send unit reserve", "Czy na pewno chcesz wysłać ten oddział do rezerwy?");
tmp.Add("info-confirm disband unit", "Czy na pewno chcesz rozwiązać ten oddział?");
tmp.Add("tooltip-player play order", "Kolejność, w której gracze wykonują swoją turę.");
// Naval policy pair.
tmp.Add("polname-Fleet in being", "Flota będąca w gotowości");
tmp.Add("poldescr-Fleet in being", "+25% obrażeń w walce morskiej.\n+25% wzrost kosztów naprawy jednostek morskich.");
tmp.Add("kbd-toggle political map", "Pokaż/ukryj mapę polityczną");
// National focus heading followed by policy pairs that mostly cost HQ points per turn.
tmp.Add("txt-national focuses", "Krajowe cele");
tmp.Add("polname-Industrial overtime", "Nadgodziny w przemyśle");
tmp.Add("poldescr-Industrial overtime", "+35% produkcji dochodu z pól przemysłowych.\n-40% produkcji dochodu z wiosek.");
tmp.Add("polname-Aggressive propaganda", "Agresywna propaganda");
tmp.Add("poldescr-Aggressive propaganda", "+30% wzrostu miesięcznego populacji.\n-1 punkt kwatery głównej co turę.");
tmp.Add("polname-Bigger command centers", "Większe centra dowodzenia");
// Doubling is stated only in the text. It is paired with a one-point-per-turn cost.
tmp.Add("poldescr-Bigger command centers", "Podwaja limit punktów kwatery głównej, jakie możesz posiadać.\n-1 punkt kwatery głównej co turę.");
tmp.Add("polname-Commanders development program", "Program rozwoju dowódców");
tmp.Add("poldescr-Commanders development program", "+3 punkty kwatery głównej co turę.\n+100% czasu produkcji dla dowódców.\n+100% utrzymania dla dowódców.");
tmp.Add("polname-Army training", "Szkolenie wojskowe");
// Three effects on three lines. Veterans and buildings are excluded per the text.
tmp.Add("poldescr-Army training", "Wszystkie nowo zakupione jednostki zaczynają z jednym dodatkowym poziomem (z wyjątkiem weteranów i budynków).\n+10% kosztu zakupu jednostki.\n-2 punkty kwatery głównej co turę.");
// Scientist policy names contain ": x1" and ": x2", and the matching poldescr- keys use the same
// suffixes.
tmp.Add("polname-Military scientists x1", "Naukowcy wojskowi: x1");
tmp.Add("poldescr-Military scientists x1", "+1 punkt badawczy.\n-1 punkt kwatery głównej co turę.");
tmp.Add("polname-Military scientists x2", "Naukowcy wojskowi: x2");
tmp.Add("poldescr-Military scientists x2", "+2 punkty badawcze.\n-2 punkty kwatery głównej co turę.");
tmp.Add("polname-Resistance suppression", "Tłumienie oporu");
tmp.Add("poldescr-Resistance suppression", "-50% współczynnik pojawiania się partyzantów.\n-2 punkty kwatery głównej co turę.");
tmp.Add("polname-Construction engineering", "Inżynieria budowlana");
tmp.Add("poldescr-Construction engineering", "+50% prędkości budowy dla wszystkich jednostek typu 'budowa'.\n+5% koszt zakupu jednostki dla wszystkich jednostek typu 'budowa'.\n-1 punkt kwatery głównej co turę.");
tmp.Add("kbd-toggle UI", "Pokaż/ukryj interfejs użytkownika");
// Mountain policy with three effect lines.
tmp.Add("polname-Highlands experts", "Eksperci wysokogórscy");
tmp.Add("poldescr-Highlands experts", "+30% obrażeń dla jednostek naziemnych podczas walki w terenie górskim lub pagórkowatym.\nOpcja Góral jest o 50% droższa.\n+100% czasu szkolenia dla jednostek górskich.");
// "QG" is used as the abbreviation inside these two descriptions.
tmp.Add("polname-Mutual Support Pact", "Pakt Wzajemnej Pomocy");
tmp.Add("poldescr-Mutual Support Pact", "Możliwość rozmieszczenia swoich jednostek na terytorium sojusznika.\n-3 punkty QG na turę.");
tmp.Add("polname-Strategic Flexibility", "Elastyczność Strategiczna");
tmp.Add("poldescr-Strategic Flexibility", "Zostaniesz zwrócony 30% wydanych punktów QG za każdym razem, gdy dezaktywujesz politykę.\n-1 punkt QG co turę.");
// Damage reduction toggle and its two-paragraph tooltip separated by "\n".
tmp.Add("tggl-damage reduction over time", "Redukcja obrażeń w ciągu czasu");
tmp.Add("tooltip-damage reduction over time", "To ustawienie ma na celu lepsze zrównoważenie artylerii i samolotów w stosunku do ataków na cele naziemne.\nZamiast zadawać 100% obrażeń za każdy skoncentrowany atak na pojedynczą jednostkę przeciwnika, za każdy nowy atak podczas tury, na następną jednostkę atakującą zostanie nałożona kara za obrażenia.");
tmp.Add("battlepreview-repeated attacks", "Powtarzające się ataki");
// Display option toggle.
tmp.Add("tggl-censor offensive symbols", "Cenzurować obraźliwe symbole");
// Weather forecast texts.
tmp.Add("txt-turn", "Tura");
tmp.Add("txt-weather forecast", "Prognoza pogody");
tmp.Add("txt-current weather", "Aktualna pogoda");
tmp.Add("btn-edit weather", "Edytuj pogodę");
// The "\n" puts the range on its own line.
tmp.Add("tooltip-bad weather chance", "Szansa na złą pogodę \n (0-100%)");
tmp.Add("txt-weather daily prediction accuracy loss", "Codzienna utrata dokładności prognozy");
// X in the text is a placeholder word, not substituted by anything shown here.
tmp.Add("tooltip-weather daily prediction accuracy loss", "Dla każdego upływającego dnia dokładność prognozy pogody będzie zmniejszana o X %.");
tmp.Add("txt-weather prediction base accuracy value", "Bazowa wartość dokładności prognozy pogody");
tmp.Add("tooltip-weather prediction base accuracy value", "Wartość startowa dokładności prognozy (0-100%).");
tmp.Add("txt-max weather prediction turns", "Maksymalna liczba tur prognozy pogody");
tmp.Add("tooltip-max weather prediction turns", "Jak daleko w przyszłość (w turach) może sięgać prognoza pogody.");
tmp.Add("battlepreview-weather", "Pogoda");
// Month names keyed "txt-month 1" to "txt-month 12" with no zero padding, so "txt-month 01" is not
// a key.
tmp.Add("txt-month 1", "Styczeń");
tmp.Add("txt-month 2", "Luty");
tmp.Add("txt-month 3", "Marzec");
tmp.Add("txt-month 4", "Kwiecień");
tmp.Add("txt-month 5", "Maj");
tmp.Add("txt-month 6", "Czerwiec");
tmp.Add("txt-month 7", "Lipiec");
tmp.Add("txt-month 8", "Sierpień");
tmp.Add("txt-month 9", "Wrzesień");
tmp.Add("txt-month 10", "Październik");
tmp.Add("txt-month 11", "Listopad");
tmp.Add("txt-month 12", "Grudzień");
// Speed and scheduling labels.
tmp.Add("txt-game speed", "Prędkość gry");
tmp.Add("txt-dont execute before", "Nie wcześniej niż");
tmp.Add("txt-not before date", "Nie wcześniej niż (data)");
tmp.Add("txt-not before turn", "Nie wcześniej niż (runda)");
// A ".sav" key added late. It follows the same extension-dropping pattern as the scenario block.
tmp.Add("Fictional Scenario 1.sav", "Fikcyjny scenariusz 1");
// The file name Thumbnail.jpg is literal text in the message.
tmp.Add("error-missing thumbnail", "Twój mod musi zawierać plik Thumbnail.jpg w katalogu głównym twojego mod.");
// Ends with ": ".
tmp.Add("txt-map creation time", "Czas utworzenia: ");
tmp.Add("txt-framerate", "Szybkość klatek");
// Batch edit toggle and tooltip.
tmp.Add("tggl-batch edit", "Edycja zbiorcza");
tmp.Add("tooltip-batch edit", "Zastosuje wszystkie zmiany, które wprowadzisz, do wszystkich jednostek w grze. Obejmuje to jednostki z modów (tylko aktywne).");
tmp.Add("tggl-modded units filter", "Tylko zmodyfikowane jednostki");
// Slider and leaderboard entries.
tmp.Add("sldr-opacity", "Nieprzezroczystość");
tmp.Add("error-leaderboards not ready", "Tablice wyników są pobierane. Proszę czekać.");
tmp.Add("txt-core units", "Jednostki podstawowe: ");
tmp.Add("kbd-end turn", "Zakończ turę");
// Redeployment cost prompts ending in ": ".
tmp.Add("info-confirmation unit redeployment", "Czy na pewno chcesz wysłać tę jednostkę do rezerwy? To będzie kosztować: ");
tmp.Add("error-not enough funds redeploy", "Nie masz wystarczających funduszy, aby przerzucić tę jednostkę. Potrzebujesz: ");
// Purchase disabling option with tooltip and notice.
tmp.Add("tggl-force disable purchases", "Wymuś wyłączenie zakupów");
tmp.Add("tooltip-force disable purchases", "Gracze nie będą mogli otworzyć sklepu, aby kupić nowe jednostki.");
tmp.Add("info-disabled purchases", "Twórca tego scenariusza wyłączył zakup nowych jednostek.");
// Event actions for victory points and tile names.
tmp.Add("eventaction-add vp", "Dodaj punkt zwycięstwa");
tmp.Add("eventaction-remove vp", "Usuń punkt zwycięstwa");
tmp.Add("eventaction-set tile name", "Ustaw nazwę kafelka");
tmp.Add("inpt-event action city name", "Tekst na kafelku...");
tmp.Add("tooltip-event action set city name", "Tekst do napisania na kafelku (zwykle nazwa miasta)");
// Short store label.
tmp.Add("txt-too expensive", "Za drogie");
// Path display option.
tmp.Add("tggl-show move path", "Pokaż ścieżkę ruchu jednostki");
tmp.Add("tooltip-show move path", "Wyświetli ścieżkę, którą jednostka podąży, gdy rozkażesz jej przemieścić się do wskazanego kafelka.");
// These keys use the prefix "bttn-", not "btn-", and must be looked up as spelled.
tmp.Add("bttn-manage owned tiles", "Zarządzanie kafelkami");
tmp.Add("bttn-request owned tile", "Żądaj");
tmp.Add("bttn-transfer owned tile", "Przenieś");
// Tile management tooltips and headings.
tmp.Add("tooltip-transfer tile", "Przenieś własność kafelka na innego gracza");
tmp.Add("tooltip-request tile", "Poproś innego gracza o przeniesienie własności kafelka");
tmp.Add("txt-tiles management", "Zarządzanie kafelkami");
tmp.Add("txt-tiles requests", "Żądania");
tmp.Add("txt-tiles transfers", "Transfery");
// Both start with a space and end with ": " or a space so names and tiles can surround them.
tmp.Add("txt-tile transfer received", " przeniósł ci: ");
tmp.Add("txt-tile transfer lost ownership", " przejął własność ");
// Tile request errors. The last one ends with ": " so an amount can follow.
tmp.Add("error-request tile ownership", "Nie możesz zażądać własności tego kafelka, ponieważ właścicielem jest gracz ludzki. Poproś go o przeniesienie go na ciebie.");
tmp.Add("error-request enemy tile", "Nie możesz zarządzać kafelkiem należącym do wroga.");
tmp.Add("error-request neutral tile", "Nie możesz zażądać tego kafelka, ponieważ nie jest on własnością sojusznika.");
tmp.Add("error-request not enough funds", "Niewystarczające środki, aby zażądać własności tego kafelka. Wymagane środki: ");
// Cost prompt.
tmp.Add("info-request tile cost", "Żądanie tego kafelka będzie kosztować: ");
// Finite manpower toggle and its long explanation.
tmp.Add("tggl-finite manpower", "Ograniczone zasoby ludzkie");
tmp.Add("tooltip-finite manpower", "Bez tej opcji zasoby ludzkie są w pewnym sensie 'nieograniczone'. Oznacza to, że gdy jednostka zostanie zniszczona, jej wartość zasobów ludzkich wraca do puli. Jeśli włączysz tę opcję, to gdy jednostka zostanie zniszczona, duża część zasobów ludzkich zostanie utracona na zawsze.");
// Transfer and redeploy errors.
tmp.Add("error-transfer core unit", "Nie możesz przenieść tej jednostki, ponieważ spowodowałoby to przekroczenie bieżącego limitu jednostek podstawowych przez innego gracza.");
tmp.Add("confirmation-redeploy unit", "Ponowne rozmieszczenie tej jednostki będzie kosztować: ");
tmp.Add("error-redeploy unit enemy territory", "Nie możesz przenieść tej jednostki, ponieważ znajduje się na wrogim terytorium.");
// Carrier tooltip.
tmp.Add("tooltip-is carrier", "Jest lotniskowcem (może uruchamiać i zaopatrywać samoloty kompatybilne z lotniskowcami)");
// The arrows "-->" are plain text.
tmp.Add("tooltip-swap player configuration", "Zamień konfigurację gracza. Człowiek --> AI / AI --> Człowiek");
// The "ON" and "OFF" suffixes in capitals are part of the keys.
tmp.Add("info-ironman mode ON", "Bieżący stan trybu Ironman: WŁĄCZONY");
tmp.Add("info-ironman mode OFF", "Bieżący stan trybu Ironman: WYŁĄCZONY");
// Ironman rule lines added late, following the "WŁĄCZONY" pattern used earlier.
tmp.Add("txt-actions", "Akcje");
tmp.Add("txt-ironman ZoC", "Strefa Kontroli - WŁĄCZONA");
tmp.Add("txt-ironman upkeep", "Koszt utrzymania - WŁĄCZONY");
tmp.Add("txt-ironman historical focus", "Historyczny Nacisk - WŁĄCZONY");
// CSV import and export buttons.
tmp.Add("btn-import csv", "Importuj .csv");
tmp.Add("btn-export csv", "Eksportuj .csv");
tmp.Add("btn-import", "Importuj");
// Drawing tool bindings.
tmp.Add("kbd-select pen", "Wybierz pióro");
tmp.Add("kbd-select eraser", "Wybierz gumkę");
// Annexation texts. The cost prompt ends with ": ".
tmp.Add("info-annex tile cost", "Aneksja tego heksu będzie kosztować: ");
tmp.Add("btn-annex", "Aneksuj");
tmp.Add("txt-tiles annexations", "Aneksje");
tmp.Add("tooltip-annex tile", "Aneksuj ten heks (Stanie się częścią twojego terytorium narodowego, wszystkie kary okupacyjne zostaną usunięte)");
// Starts with a space and ends with ": ".
tmp.Add("txt-tile annexed", " anektowany: ");
// Settings layout headings added late.
tmp.Add("btn-reset all settings", "Zresetuj wszystkie ustawienia");
tmp.Add("txt-controls", "Sterowanie");
tmp.Add("txt-accessibility", "Dostępność");
tmp.Add("txt-keybinds", "Skróty klawiszowe");
tmp.Add("txt-miscellaneous", "Różne");
tmp.Add("txt-general settings", "Ustawienia ogólne");
tmp.Add("txt-recommended game rules", "Zalecane zasady gry");
tmp.Add("txt-other game rules", "Inne zasady gry");
// Volume setting labels, distinct from the shorter "... volume" keys near the top.
tmp.Add("txt-master volume setting", "Głośność główna");
tmp.Add("txt-UI volume setting", "Głośność interfejsu");
tmp.Add("txt-music volume setting", "Głośność muzyki");
tmp.Add("txt-units volume setting", "Głośność jednostek");
tmp.Add("txt-weather volume setting", "Głośność efektów pogodowych");
// "FPS" is kept as is.
tmp.Add("txt-fps", "FPS");
// Offline multiplayer toggle and its explanation.
tmp.Add("tggl-offline multiplayer", "Offline multiplayer");
tmp.Add("tooltip-offline multiplayer", "Użyj tego ustawienia, jeśli zamierzasz grać w ten scenariusz z kilkoma osobami, nie korzystając z usług trybu multiplayer online. To ustawienie zablokuje kilka funkcji gry, które w trybie multiplayer byłyby uznawane za oszustwo.");
// Prototype toggle and tooltip.
tmp.Add("tggl-no prototypes", "Brak prototypów");
tmp.Add("tooltip-no prototypes", "Jednostki prototypowe nie będą dostępne do zakupu przez żadnego gracza (ukryte w sklepie)");
// AI speed binding. The two speeds are named in parentheses.
tmp.Add("kbd-toggle AI play speed", "Przełącz prędkość gry AI (Wolno/Szybko)");
// Two capitulation warnings ending in a colon, "all" and "any", which differ by one word in the
// text.
tmp.Add("txt-capitulation warning all", "Utrata tych pól doprowadzi do kapitulacji twojego narodu:");
tmp.Add("txt-capitulation warning any", "Utrata dowolnego z tych pól doprowadzi do kapitulacji twojego narodu:");
// Editor level input and its 1 to 5 bounds.
tmp.Add("inpt-editor unit level", "Poziom jednostki...");
tmp.Add("tooltip-editor unit level", "Poziom jednostki na początku scenariusza. Min = 1, Max = 5");
// Label ending in a colon.
tmp.Add("txt-no war income penalty", "Nie w stanie wojny:");
// Store and reserve menu bindings.
tmp.Add("kbd-toggle store menu", "Otwórz / zamknij menu sklepu");
tmp.Add("kbd-toggle reserve menu", "Otwórz / zamknij menu rezerw");
// Ironman rule line in the same style as the others.
tmp.Add("txt-realistic units production on", "Produkcja jednostek zajmuje czas - WŁĄCZONE");
// Starts with a space and ends with ": ", so a name precedes it and an alliance name follows.
tmp.Add("notif-player invited you in his alliance", " zaprosił cię do swojej sojuszu: ");
// Alliance proposal notices. The accepted and rejected ones start with a space.
tmp.Add("info-faction invitation sent", "Propozycja została wysłana!");
tmp.Add("info-alliance proposition already sent", "Już wysłałeś taką propozycję temu graczowi.");
tmp.Add("info-confirmation join alliance", "Czy chcesz dołączyć do sojuszu: ");
tmp.Add("info-alliance proposition accepted", " zaakceptował twoją propozycję sojuszu.");
tmp.Add("info-alliance proposition rejected", " odrzucił twoją propozycję sojuszu.");
tmp.Add("info-already in alliance", "Już dołączyłeś do tego sojuszu.");
// Air combat rule toggle and tooltip.
tmp.Add("tggl-no aa support air combat", "Brak wsparcia przeciwlotniczego podczas walk powietrznych");
tmp.Add("tooltip-no aa support air combat", "Jednostki przeciwlotnicze nie zapewnią wsparcia podczas walk powietrznych. Tylko w starciach powietrze-ziemia.");
// Facing direction options for units.
tmp.Add("txt-allowed facing directions", "Dozwolony(e) kierunek(i)");
tmp.Add("txt-not setup", "Nieustawione");
tmp.Add("txt-no rotation", "Brak rotacji");
tmp.Add("txt-all directions", "Wszystkie kierunki");
tmp.Add("txt-left right only", "Tylko w lewo i prawo");
// The final Add. keyValuePairs is assigned only after this line, so any new entry must be added
// above the closing marker to be part of the table.
tmp.Add("tggl-NATO icons by default", "Używaj ikon w stylu NATO jako domyślnych dla grafiki jednostek");

// $$lc_end
        keyValuePairs = tmp;
    }
}

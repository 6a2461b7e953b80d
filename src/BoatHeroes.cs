/*
 * Maps a country key string to a newly built list of name strings, accepting the same 29 keys as
 * AirHeroes but returning different entries. Its single static method is also named
 * PopulateAirHeroes; it switches on the exact key, appends that key's fixed entries in source
 * order and returns the list. No state is shared between calls, so each call returns an
 * independent list. An unknown, differently cased or null key produces an empty list instead of an
 * exception.
 */
using System.Collections.Generic;

/// <summary>
/// Contains only the static method below and no fields, so nothing persists between calls.
/// </summary>
public class BoatHeroes
{
    /// <summary>
    /// Callers reach this method as BoatHeroes.PopulateAirHeroes, so the class name, not the method
    /// name, selects this set of entries. Counts per key range from 10 to 16, with 321 entries in
    /// total. For example, "Italy" gives Count 16 with indexes 0 to 15, while most keys give
    /// exactly 10.
    /// </summary>
    public static List<string> PopulateAirHeroes(string p_country)
    {
        // Allocated before the switch so that an unmatched key still returns an empty, non-null
        // list. A new instance per call lets a caller change the returned list without affecting
        // any later call.
        List<string> heroes = new List<string>();

        // Matching is ordinal and case-sensitive. A null key matches no label and reaches the
        // return without an exception. Here the Sweden label comes before Slovakia, which has no
        // effect on matching.
        switch (p_country)
        {
            // Ten entries, all plain ASCII.
            case "Australia":
                heroes.Add("Tyler Anderson");
                heroes.Add("Logan White");
                heroes.Add("Flynn Lewis");
                heroes.Add("Aiden Hall");
                heroes.Add("Elijah Campbell");
                heroes.Add("Oliver Hughes");
                heroes.Add("Henry Clark");
                heroes.Add("Darcy Baker");
                heroes.Add("Charlie King");
                heroes.Add("Samuel Green");
                break;
            // Ten entries here, against eleven for the same key in AirHeroes, so the two classes
            // do not return equal counts for every key.
            case "Belgium":
                heroes.Add("Matthias Wouters");
                heroes.Add("Benjamin Desmet");
                heroes.Add("Elias Vermeulen");
                heroes.Add("Jules Verhoeven");
                heroes.Add("Nicolas Devos");
                heroes.Add("Oscar Maes");
                heroes.Add("Tristan Verschueren");
                heroes.Add("Samuel Cools");
                heroes.Add("Axel Coppens");
                heroes.Add("Louis Vandenbergh");
                break;
            // Ten entries, each a two-part name with one space.
            case "Bulgaria":
                heroes.Add("Borislav Dimitrov");
                heroes.Add("Plamen Popov");
                heroes.Add("Bogdan Petrov");
                heroes.Add("Yavor Stoyanov");
                heroes.Add("Kiril Georgiev");
                heroes.Add("Stanimir Ivanov");
                heroes.Add("Radostin Hristov");
                heroes.Add("Asen Velikov");
                heroes.Add("Valentin Kolev");
                heroes.Add("Lyuben Angelov");
                break;
            // Ten entries; one contains ô.
            case "Canada":
                heroes.Add("Colton Blanchard");
                heroes.Add("Ethan Lefebvre");
                heroes.Add("Austin Roy");
                heroes.Add("Jackson Simard");
                heroes.Add("Cameron Boudreau");
                heroes.Add("Noah Côté");
                heroes.Add("Justin Pelletier");
                heroes.Add("Aiden Ouellet");
                heroes.Add("Wyatt Bernard");
                heroes.Add("Brayden Poirier");
                break;
            // Ten entries with letters such as ć, č and the capital Ć.
            case "Croatia":
                heroes.Add("Josip Pavić");
                heroes.Add("Lovro Vuković");
                heroes.Add("Matej Radić");
                heroes.Add("Ivan Matić");
                heroes.Add("Andrija Novak");
                heroes.Add("Ante Marinić");
                heroes.Add("Filip Kovač");
                heroes.Add("Marin Horvat");
                heroes.Add("Stjepan Ćosić");
                heroes.Add("Petar Barić");
                break;
            // Ten entries, each a two-part ASCII name.
            case "China":
                heroes.Add("Bin Zhou");
                heroes.Add("Shi Deng");
                heroes.Add("Rui Ma");
                heroes.Add("Chun Wu");
                heroes.Add("Jie Hu");
                heroes.Add("Jia Zhao");
                heroes.Add("Qiang Ren");
                heroes.Add("Yi Feng");
                heroes.Add("Xun Li");
                heroes.Add("Zhen He");
                break;
            // Ten entries, all plain ASCII, whereas the AirHeroes list for this key contains ø.
            case "Denmark":
                heroes.Add("Simon Knudsen");
                heroes.Add("Peter Svendsen");
                heroes.Add("Anders Larsen");
                heroes.Add("Michael Christensen");
                heroes.Add("Patrick Jensen");
                heroes.Add("Markus Rasmussen");
                heroes.Add("Oliver Pedersen");
                heroes.Add("Sebastian Nielsen");
                heroes.Add("Victor Hansen");
                heroes.Add("Lucas Poulsen");
                break;
            // Ten entries here, against sixteen for the same key in AirHeroes; one contains ä.
            case "Finland":
                heroes.Add("Pekka Heikkinen");
                heroes.Add("Joni Koivisto");
                heroes.Add("Kari Hakala");
                heroes.Add("Vesa Laine");
                heroes.Add("Petri Soininen");
                heroes.Add("Jarmo Niemelä");
                heroes.Add("Simo Takala");
                heroes.Add("Henri Salo");
                heroes.Add("Erkki Kallio");
                heroes.Add("Aarne Virta");
                break;
            // Ten entries, whereas AirHeroes has only seven for this key. Several contain é.
            case "France":
                heroes.Add("Alexandre Caron");
                heroes.Add("Baptiste Roussel");
                heroes.Add("Arthur Roy");
                heroes.Add("Mathéo Vincent");
                heroes.Add("Lucien Simon");
                heroes.Add("Thibault Lemoine");
                heroes.Add("Timothée Marchand");
                heroes.Add("Clément Dumont");
                heroes.Add("Emmanuel Noel");
                heroes.Add("Esteban Faure");
                break;
            // Ten entries, all plain ASCII.
            case "Greece":
                heroes.Add("Takis Papandreou");
                heroes.Add("Andreas Papadopoulos");
                heroes.Add("Kostas Ioannis");
                heroes.Add("Nikos Nikolopoulos");
                heroes.Add("Dimitris Konstantopoulos");
                heroes.Add("Yiannis Papazoglou");
                heroes.Add("Panos Sotiriou");
                heroes.Add("Giorgos Karagiannis");
                heroes.Add("Vasilis Papadakis");
                heroes.Add("Thanasis Antonopoulos");
                break;
            // Fifteen entries, the same count as this key has in AirHeroes. The inner space in the
            // key must match exactly.
            case "Great Britain":
                heroes.Add("John Linton");
                heroes.Add("Anthony Miers");
                heroes.Add("Donald Cameron");
                heroes.Add("Richard Stannard");
                heroes.Add("James Magennis");
                heroes.Add("Ethan King");
                heroes.Add("David Taylor");
                heroes.Add("Lucas Campbell");
                heroes.Add("Mason Brown");
                heroes.Add("Logan Wilson");
                heroes.Add("Noah Ross");
                heroes.Add("Finley Phillips");
                heroes.Add("Aiden Martin");
                heroes.Add("Cameron Young");
                heroes.Add("Liam Cooper");
                break;
            // Ten entries with letters such as á, é and ű.
            case "Hungary":
                heroes.Add("Bálint Bán");
                heroes.Add("Dénes Gál");
                heroes.Add("Gergely Mészáros");
                heroes.Add("Imre Bíró");
                heroes.Add("Károly Fodor");
                heroes.Add("Levente Szűcs");
                heroes.Add("Miklós Pál");
                heroes.Add("Ottó Kerekes");
                heroes.Add("Pálfi Vörös");
                heroes.Add("Soma Barta");
                break;
            // Sixteen entries, tied with "Nazi Germany" as the largest lists in this method.
            case "Italy":
                heroes.Add("Inigo Campioni");
                heroes.Add("Gino Pavesi");
                heroes.Add("Angelo Parona");
                heroes.Add("Giovanni Galati");
                heroes.Add("Gino Birindelli");
                heroes.Add("Luigi Mascherpa");
                heroes.Add("Mario De Santis");
                heroes.Add("Stefano Bianco");
                heroes.Add("Leonardo Ferrara");
                heroes.Add("Salvatore Rossetti");
                heroes.Add("Daniele Greco");
                heroes.Add("Vincenzo Amato");
                heroes.Add("Cristiano Russo");
                heroes.Add("Emanuele Mariani");
                heroes.Add("Claudio Villa");
                heroes.Add("Gabriele Farina");
                break;
            // Fourteen entries. One contains the macron letter ō, while the other entries in this
            // case use plain ASCII spellings.
            case "Japan":
                heroes.Add("Naokuni Nomura");
                heroes.Add("Kondo Nobutake");
                heroes.Add("Takasu Shirō");
                heroes.Add("Tsukahara Nishizō");
                heroes.Add("Shiozawa Koichi");
                heroes.Add("Haruki Nakajima");
                heroes.Add("Yusuke Kuroda");
                heroes.Add("Takumi Ito");
                heroes.Add("Ren Ishikawa");
                heroes.Add("Kazuki Yamada");
                heroes.Add("Ryota Sasaki");
                heroes.Add("Sosuke Okada");
                heroes.Add("Daiki Nakagawa");
                heroes.Add("Yuta Aoki");
                break;
            // Sixteen entries; one contains ü, which ordinal comparison treats as different from
            // u.
            case "Nazi Germany":
                heroes.Add("Erich Raeder");
                heroes.Add("Günther Lütjens");
                heroes.Add("Kurt Fricke");
                heroes.Add("Theodor Burchardi");
                heroes.Add("Wilhelm Canaris");
                heroes.Add("Wilhelm Meisel");
                heroes.Add("Daniel Schuster");
                heroes.Add("David Koch");
                heroes.Add("Patrick Bauer");
                heroes.Add("Tom Sommer");
                heroes.Add("Marcel Frank");
                heroes.Add("Jannik Braun");
                heroes.Add("Robin Herrmann");
                heroes.Add("Fabio Walter");
                heroes.Add("Marco Mayer");
                heroes.Add("Oliver Brandt");
                break;
            // Ten entries; one contains ø.
            case "Norway":
                heroes.Add("Johan Jensen");
                heroes.Add("William Svendsen");
                heroes.Add("Kristoffer Henriksen");
                heroes.Add("Theodor Larsen");
                heroes.Add("Petter Andersen");
                heroes.Add("Magnus Eide");
                heroes.Add("Lucas Mathisen");
                heroes.Add("Lars Strand");
                heroes.Add("Alexander Berg");
                heroes.Add("Bjørn Vik");
                break;
            // Ten entries, all plain ASCII.
            case "New Zealand":
                heroes.Add("Maxwell Williams");
                heroes.Add("Harrison Wilson");
                heroes.Add("Cooper Moore");
                heroes.Add("Jesse Thomas");
                heroes.Add("Rowan Thompson");
                heroes.Add("Owen Jackson");
                heroes.Add("Dylan Harris");
                heroes.Add("Hugo Evans");
                heroes.Add("Patrick White");
                heroes.Add("Mason Martin");
                break;
            // Twelve entries. Some surnames include lowercase particles that title-casing would
            // alter.
            case "Netherlands":
                heroes.Add("Conrad Helfrich");
                heroes.Add("Karel Doorman");
                heroes.Add("Tim de Jong");
                heroes.Add("Joep Bakker");
                heroes.Add("Benjamin Koster");
                heroes.Add("Samuel van der Wal");
                heroes.Add("Matthijs Maas");
                heroes.Add("Jasper Pauw");
                heroes.Add("Dennis de Wit");
                heroes.Add("Kevin Vos");
                heroes.Add("Wessel van der Horst");
                heroes.Add("Rick van Beek");
                break;
            // Ten entries; one contains ó.
            case "Poland":
                heroes.Add("Adrian Sikorski");
                heroes.Add("Artur Nowicki");
                heroes.Add("Hubert Tomaszewski");
                heroes.Add("Sebastian Pietrzak");
                heroes.Add("Janusz Zalewski");
                heroes.Add("Kacper Krawczyk");
                heroes.Add("Maciej Olejniczak");
                heroes.Add("Robert Wróbel");
                heroes.Add("Dariusz Kwiatkowski");
                heroes.Add("Arkadiusz Kaczmarek");
                break;
            // Ten entries; several contain é, ã or í.
            case "Portugal":
                heroes.Add("Rafael Costa");
                heroes.Add("André Santos");
                heroes.Add("Francisco Pereira");
                heroes.Add("Diogo Fernandes");
                heroes.Add("Joaquim Silva");
                heroes.Add("Sérgio Rodrigues");
                heroes.Add("Rui Martins");
                heroes.Add("João Carvalho");
                heroes.Add("Pedro Almeida");
                heroes.Add("Luís Rodrigues");
                break;
            // Ten entries, all plain ASCII, against fifteen for this key in AirHeroes.
            case "Romania":
                heroes.Add("Adrian Iacob");
                heroes.Add("Catalin Barbu");
                heroes.Add("Cristian Tudor");
                heroes.Add("Mihai Ungureanu");
                heroes.Add("Andrei Diaconu");
                heroes.Add("George Cosmin");
                heroes.Add("Marian Oprea");
                heroes.Add("Valeriu Moldoveanu");
                heroes.Add("Octavian Lazar");
                heroes.Add("Cosmin Dobre");
                break;
            // Thirteen entries. The second one has three space-separated parts.
            case "Soviet Union":
                heroes.Add("Valentin Drozd");
                heroes.Add("Nikolai Gerasimovich Kuznetsov");
                heroes.Add("Arkady Belousov");
                heroes.Add("Yakov Fedorov");
                heroes.Add("Maksim Volkov");
                heroes.Add("Alexandr Popov");
                heroes.Add("Denis Kuznetsov");
                heroes.Add("Gennady Sokolov");
                heroes.Add("Fyodor Romanov");
                heroes.Add("Stepan Voronin");
                heroes.Add("Yaroslav Smirnov");
                heroes.Add("Artyom Ivanov");
                heroes.Add("Timur Petrov");
                break;
            // Ten entries with accented letters, including a capital Ó at the start of one entry.
            case "Spain":
                heroes.Add("Fernando Torres");
                heroes.Add("Ricardo Jiménez");
                heroes.Add("Antonio Silva");
                heroes.Add("Rubén Ortega");
                heroes.Add("Alberto Rivas");
                heroes.Add("Óscar Mendoza");
                heroes.Add("Gonzalo Cruz");
                heroes.Add("Emilio Aguilar");
                heroes.Add("Roberto Gallego");
                heroes.Add("Héctor Peralta");
                break;
            // Ten entries; one begins with the accented capital Á.
            case "Spanish Republic":
                heroes.Add("Luis González");
                heroes.Add("Ángel Prieto");
                heroes.Add("Francisco Blanco");
                heroes.Add("Pedro Cruz");
                heroes.Add("Antonio Soto");
                heroes.Add("Rafael Moya");
                heroes.Add("Juan Herrera");
                heroes.Add("Manuel Calvo");
                heroes.Add("Alberto Ortiz");
                heroes.Add("David Velasco");
                break;
            // Ten entries, with ö in several surnames.
            case "Sweden":
                heroes.Add("Mattias Nyström");
                heroes.Add("Oscar Johansson");
                heroes.Add("Sebastian Eklund");
                heroes.Add("Linus Hermansson");
                heroes.Add("Andreas Karlström");
                heroes.Add("Peter Gustavsson");
                heroes.Add("David Martinsson");
                heroes.Add("Joel Sundberg");
                heroes.Add("Robin Holmberg");
                heroes.Add("Pontus Wikström");
                break;
            // Ten entries with letters such as ň, č, ž and š.
            case "Slovakia":
                heroes.Add("Jozef Kadlec");
                heroes.Add("Erik Beňo");
                heroes.Add("Dominik Hlaváč");
                heroes.Add("Jozef Jurčík");
                heroes.Add("Žigmund Bednár");
                heroes.Add("Slavomír Haluška");
                heroes.Add("Tibor Švec");
                heroes.Add("Branislav Babiak");
                heroes.Add("Rudolf Straka");
                heroes.Add("Norbert Žiak");
                break;
            // Ten entries. One begins with the dotted capital İ, whose case conversion depends on
            // culture, so lowercasing it under a Turkish culture and under the invariant culture
            // can give different strings.
            case "Turkey":
                heroes.Add("Mehmet Çetin");
                heroes.Add("Ayhan Karadeniz");
                heroes.Add("İsmail Akın");
                heroes.Add("Murat Kılıç");
                heroes.Add("Emre Kara");
                heroes.Add("Cemal Demirci");
                heroes.Add("Musa Yılmaz");
                heroes.Add("Ahmet Şimşek");
                heroes.Add("Ali Yılmaz");
                heroes.Add("Erdem Özdemir");
                break;
            // Fifteen entries. The first five carry a middle initial with a period, so they have
            // three space-separated parts.
            case "USA":
                heroes.Add("Anthony P. Damato");
                heroes.Add("John D. Bulkeley");
                heroes.Add("Robert E. Femoyer");
                heroes.Add("Samuel D. Dealey");
                heroes.Add("Samuel G. Fuqua");
                heroes.Add("Landon Evans");
                heroes.Add("Wyatt Reed");
                heroes.Add("Jaxon Bailey");
                heroes.Add("Gage Foster");
                heroes.Add("Miles Washington");
                heroes.Add("Eli Hughes");
                heroes.Add("Brayden Simmons");
                heroes.Add("Tanner Perry");
                heroes.Add("Micah Griffin");
                heroes.Add("Kai Foster");
                break;
            // Ten entries. This is the final label; after it, control falls to the return whether
            // or not any label matched.
            case "Yugoslavia":
                heroes.Add("Jovan Novak");
                heroes.Add("Dragan Ristić");
                heroes.Add("Slobodan Đukanović");
                heroes.Add("Branimir Milosavljević");
                heroes.Add("Zoran Petrović");
                heroes.Add("Vladislav Kovačević");
                heroes.Add("Nemanja Đorđević");
                heroes.Add("Mladen Stanković");
                heroes.Add("Viktor Mihajlović");
                heroes.Add("Nikola Milošević");
                break;
        }
        // Returns the list built above. Its Count is zero when no label matched, which lets a
        // caller tell an unknown key from a known one.
        return heroes;
    }
}

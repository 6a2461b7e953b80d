/*
 * Maps a country key string to a newly built list of name strings. The single static method
 * switches on the exact key, appends that key's fixed entries in source order, and returns the
 * list. No state is shared or cached, so each call allocates and fills its own list, and calls can
 * be made in any order or at the same time. A key that matches none of the 29 case labels returns
 * an empty list rather than throwing; this includes null, a differently cased spelling and extra
 * whitespace.
 */
using System.Collections.Generic;

/// <summary>
/// Has no fields or instance members, so its only behaviour is the static method below, which is
/// called without creating an instance.
/// </summary>
public class AirHeroes
{
    /// <summary>
    /// Returns the entries for p_country in the order they are added, so index 0 is the first name
    /// under the matching case. The count depends on the key: it is 7 for "France" and 21 for "Nazi
    /// Germany", so callers must read Count rather than assume a fixed length. For example,
    /// "Australia" gives Count 10 and valid indexes 0 through 9, and 352 entries exist across all
    /// keys.
    /// </summary>
    public static List<string> PopulateAirHeroes(string p_country)
    {
        // The list is created before the switch, so an unmatched key still returns this empty,
        // non-null list. Because each call gets a new instance, a caller that sorts, removes or
        // appends items never changes what a later call returns.
        List<string> heroes = new List<string>();

        // C# string switches compare ordinally and case-sensitively, so "australia", "Australia "
        // and "UK" match nothing. A null p_country also matches no label and goes straight to the
        // return without an exception. The order of the case labels does not affect matching,
        // because the labels are distinct constants and the compiler rejects duplicates.
        switch (p_country)
        {
            // Ten entries, all plain ASCII. The key must have a capital A and no surrounding
            // whitespace.
            case "Australia":
                heroes.Add("Xavier Robinson");
                heroes.Add("Zachary Harris");
                heroes.Add("Hamish Kumar");
                heroes.Add("Dominic Jones");
                heroes.Add("Isaac Clarke");
                heroes.Add("Angus Smith");
                heroes.Add("Jordan Thompson");
                heroes.Add("Joel Martin");
                heroes.Add("Mason Wright");
                heroes.Add("Hayden Wilson");
                break;
            // Eleven entries, one more than the most common size of ten, so code that assumes ten
            // names per key would miss the last one here.
            case "Belgium":
                heroes.Add("Jacques Philippart");
                heroes.Add("Louis Dubois");
                heroes.Add("Arthur Peeters");
                heroes.Add("Hugo Van den Broeck");
                heroes.Add("Noah Jacobs");
                heroes.Add("Thibault Lefevre");
                heroes.Add("Liam Janssens");
                heroes.Add("Alexandre Carlier");
                heroes.Add("Pierre Goossens");
                heroes.Add("Lucien Vandersteen");
                heroes.Add("Raphael Vandevelde");
                break;
            // Eleven entries. The first string has three space-separated parts, so splitting an
            // entry on spaces does not always give exactly a first name and a surname.
            case "Bulgaria":
                heroes.Add("Stoyan Iliev Stoyanov");
                heroes.Add("Emil Velikov");
                heroes.Add("Radoslav Hristov");
                heroes.Add("Simeon Ivanov");
                heroes.Add("Lyubomir Georgiev");
                heroes.Add("Stefan Dimitrov");
                heroes.Add("Iliya Petrov");
                heroes.Add("Krasimir Marinov");
                heroes.Add("Nikolay Kolev");
                heroes.Add("Viktor Angelov");
                heroes.Add("Yordan Stefanov");
                break;
            // Ten entries, each a single first name and surname separated by one space.
            case "Canada":
                heroes.Add("Cole Lachance");
                heroes.Add("Grayson Dubois");
                heroes.Add("Nathan Gauthier");
                heroes.Add("Hudson Beaulieu");
                heroes.Add("Logan Lambert");
                heroes.Add("Chase Villeneuve");
                heroes.Add("Ryder Desjardins");
                heroes.Add("Hayden Boucher");
                heroes.Add("Dominic Caron");
                heroes.Add("Brandon Mercier");
                break;
            // Ten entries containing non-ASCII letters such as Đ, ć and Ž. They are stored exactly
            // as written, so any output or file encoding must support characters beyond ASCII.
            case "Croatia":
                heroes.Add("Nikola Đurić");
                heroes.Add("Petar Pavić");
                heroes.Add("Ivan Grgić");
                heroes.Add("Domagoj Horvat");
                heroes.Add("Igor Kolar");
                heroes.Add("Andrija Marić");
                heroes.Add("Lovro Knežević");
                heroes.Add("Željko Babić");
                heroes.Add("Tomislav Petrović");
                heroes.Add("Marin Živković");
                break;
            // Placed after "Croatia" even though it sorts earlier alphabetically; label position
            // has no effect on which key matches. Ten entries.
            case "China":
                heroes.Add("Xin Xu");
                heroes.Add("Zhi Yang");
                heroes.Add("Hong Gao");
                heroes.Add("Feng Chen");
                heroes.Add("Hao Jin");
                heroes.Add("Xiang He");
                heroes.Add("Wei Cai");
                heroes.Add("Yong Qian");
                heroes.Add("Guang Sun");
                heroes.Add("Xing Tang");
                break;
            // Ten entries, several containing ø. Ordinal comparison treats ø as a separate
            // character from o, so searching for a plain-o spelling will not find these.
            case "Denmark":
                heroes.Add("Emil Christensen");
                heroes.Add("Jacob Mortensen");
                heroes.Add("Martin Eriksen");
                heroes.Add("Andreas Petersen");
                heroes.Add("Mathias Sørensen");
                heroes.Add("Jens Jørgensen");
                heroes.Add("Rasmus Nielsen");
                heroes.Add("Jonas Andersen");
                heroes.Add("Kasper Madsen");
                heroes.Add("Daniel Olsen");
                break;
            // Sixteen entries. Two share a surname but have different first names, so any
            // uniqueness check must compare whole strings rather than surnames.
            case "Finland":
                heroes.Add("Ilmari Juutilainen");
                heroes.Add("Hans Wind");
                heroes.Add("Eino Luukkanen");
                heroes.Add("Urho Lehtovaara");
                heroes.Add("Oiva Tuominen");
                heroes.Add("Lauri Pekuri");
                heroes.Add("Jussi Lehtonen");
                heroes.Add("Ilari Niskanen");
                heroes.Add("Ville Peltola");
                heroes.Add("Matti Hämäläinen");
                heroes.Add("Teemu Laitinen");
                heroes.Add("Sami Kinnunen");
                heroes.Add("Jukka Salonen");
                heroes.Add("Mika Tuominen");
                heroes.Add("Seppo Räisänen");
                heroes.Add("Olli Korhonen");
                break;
            // Seven entries, the smallest list in this method. Code that needs more than seven
            // distinct names for this key must handle running out.
            case "France":
                heroes.Add("Georges Baptizet");
                heroes.Add("Pierre Henri Clostermann");
                heroes.Add("Roland de La Poype");
                heroes.Add("Marcel Albert");
                heroes.Add("Louis Delfino");
                heroes.Add("Edmond Marin la Meslee");
                heroes.Add("Pierre Le Gloan");
                break;
            // Ten entries, all plain ASCII.
            case "Greece":
                heroes.Add("Andreas Vlachos");
                heroes.Add("Kostas Papanikolaou");
                heroes.Add("Nikos Papoutsis");
                heroes.Add("Dimitris Papadimitriou");
                heroes.Add("Yiannis Karas");
                heroes.Add("Panos Papageorgiou");
                heroes.Add("Giorgos Koulouris");
                heroes.Add("Vasilis Stavropoulos");
                heroes.Add("Thanasis Anastasopoulos");
                heroes.Add("Marios Petridis");
                break;
            // The key has an inner space that must match exactly, so "GreatBritain" or a version
            // with two spaces returns an empty list. Fifteen entries.
            case "Great Britain":
                heroes.Add("George Thompson");
                heroes.Add("Guy Gibson");
                heroes.Add("Lloyd Trigg");
                heroes.Add("Roderick Learoyd");
                heroes.Add("William Reid");
                heroes.Add("Henry Lewis");
                heroes.Add("Alexander Carter");
                heroes.Add("Joseph White");
                heroes.Add("Edward Scott");
                heroes.Add("Freddie Ward");
                heroes.Add("Benjamin Evans");
                heroes.Add("Arthur Murphy");
                heroes.Add("Oscar Hill");
                heroes.Add("Theo Baker");
                heroes.Add("Max Brooks");
                break;
            // Fifteen entries. Some are spelled without accents and others with letters such as á
            // and ő, so accent-insensitive matching against this data would need normalisation by
            // the caller. The blank line before break adds no element.
            case "Hungary":
                heroes.Add("Dezso Szentgyorgyi");
                heroes.Add("Gyorgy Debrody");
                heroes.Add("Lajos Toth");
                heroes.Add("Laszlo Molnar");
                heroes.Add("Istvan Fabian");
                heroes.Add("László Balogh");
                heroes.Add("Máté Németh");
                heroes.Add("Norbert Takács");
                heroes.Add("Péter Orbán");
                heroes.Add("Richárd Fehér");
                heroes.Add("Sándor Rácz");
                heroes.Add("Tamás Kovács");
                heroes.Add("Viktor Vincze");
                heroes.Add("Zoltán Győri");
                heroes.Add("Árpád Barta");
                
                break;
            // Seventeen entries, the third-largest list here after the two largest keys further
            // down. The trailing blank line does not add an element.
            case "Italy":
                heroes.Add("Luigi Gorrini");
                heroes.Add("Leonardo Ferrulli");
                heroes.Add("Teresio Vittorio Martinoli");
                heroes.Add("Franco Lucchini");
                heroes.Add("Adriano Visconti");
                heroes.Add("Franco Bordoni");
                heroes.Add("Mario Visintini");
                heroes.Add("Simone Colombo");
                heroes.Add("Federico Monti");
                heroes.Add("Roberto Marchetti");
                heroes.Add("Andrea Rossi");
                heroes.Add("Riccardo Esposito");
                heroes.Add("Enrico Longo");
                heroes.Add("Paolo Giuliani");
                heroes.Add("Angelo Marini");
                heroes.Add("Michele Gentile");
                heroes.Add("Giorgio Caruso");
                
                break;
            // Fifteen entries, all plain ASCII spellings with no macrons or other diacritics.
            case "Japan":
                heroes.Add("Satoru Anabuki");
                heroes.Add("Kaname Harada");
                heroes.Add("Tetsuzo Iwamoto");
                heroes.Add("Kanichi Kashimura");
                heroes.Add("Hiroyoshi Nishizawa");
                heroes.Add("Masashi Ono");
                heroes.Add("Yusuke Fujimoto");
                heroes.Add("Takashi Nishimura");
                heroes.Add("Sora Mori");
                heroes.Add("Yukihiro Kato");
                heroes.Add("Haruto Hayashi");
                heroes.Add("Riku Matsumoto");
                heroes.Add("Naoki Suzuki");
                heroes.Add("Ryo Tanaka");
                heroes.Add("Takeru Watanabe");
                
                break;
            // Twenty-one entries, the largest list in this method. The key is matched as the whole
            // string including its inner space. Some entries contain a hyphen or ß, which ordinal
            // comparison does not equate with "ss".
            case "Nazi Germany":
                heroes.Add("Egon Albrecht");
                heroes.Add("Ernst Udet");
                heroes.Add("Gunther Lutzow");
                heroes.Add("Hans-Georg Lehmann");
                heroes.Add("Helmut Arpke");
                heroes.Add("Helmut Viedebantt");
                heroes.Add("Reinhard Egger");
                heroes.Add("Viktor von Loßberg");
                heroes.Add("Walter Litzmann");
                heroes.Add("Werner Ewald");
                heroes.Add("Hans-Joachim Marseille");
                heroes.Add("Tim Adler");
                heroes.Add("Paul Hoffmann");
                heroes.Add("Tobias Lehmann");
                heroes.Add("Moritz Krüger");
                heroes.Add("Simon Braun");
                heroes.Add("Philipp Wagner");
                heroes.Add("Sebastian Vogel");
                heroes.Add("Vincent Schmitt");
                heroes.Add("Christian Keller");
                heroes.Add("Dominik Huber");
                break;
            // Listed before "New Zealand" and "Netherlands", although label order does not matter
            // for matching. Ten entries, all ASCII.
            case "Norway":
                heroes.Add("Lukas Eriksen");
                heroes.Add("Fredrik Gulbrandsen");
                heroes.Add("Simon Rasmussen");
                heroes.Add("Sebastian Sørensen");
                heroes.Add("Emil Karlsen");
                heroes.Add("Olav Hansen");
                heroes.Add("Gustav Iversen");
                heroes.Add("Tobias Pettersen");
                heroes.Add("Daniel Christiansen");
                heroes.Add("Markus Olsen");
                break;
            // Ten entries. The two-word key must match exactly, including its single inner space.
            case "New Zealand":
                heroes.Add("Austin Clark");
                heroes.Add("Quinn Mitchell");
                heroes.Add("Hayden Carter");
                heroes.Add("Dominic King");
                heroes.Add("Brody Edwards");
                heroes.Add("Lachlan Harris");
                heroes.Add("Carter Lee");
                heroes.Add("Archer Brown");
                heroes.Add("Ashton Anderson");
                heroes.Add("Nathan Roberts");
                break;
            // Ten entries. Some surnames start with lowercase particles, so title-casing each word
            // would change the stored spelling.
            case "Netherlands":
                heroes.Add("Niek van Leeuwen");
                heroes.Add("Tom van Loon");
                heroes.Add("Max Smit");
                heroes.Add("Levi Hoekstra");
                heroes.Add("Julian Willems");
                heroes.Add("Felix Molenaar");
                heroes.Add("Sven de Boer");
                heroes.Add("Jesse Vermeulen");
                heroes.Add("Ruben van der Laan");
                heroes.Add("Dion Kok");
                break;
            // Fifteen entries, some with Polish letters such as Ł, ą and ó that need an encoding
            // beyond ASCII.
            case "Poland":
                heroes.Add("Stanislaw Skalski");
                heroes.Add("Witold Urbanowicz");
                heroes.Add("Boleslaw Gladych");
                heroes.Add("Marian Pisarek");
                heroes.Add("Eugeniusz Horbaczewski");
                heroes.Add("Grzegorz Nowakowski");
                heroes.Add("Krzysztof Pawlak");
                heroes.Add("Marcin Łukasiewicz");
                heroes.Add("Łukasz Zielinski");
                heroes.Add("Rafał Szymański");
                heroes.Add("Wojciech Górski");
                heroes.Add("Jacek Rutkowski");
                heroes.Add("Szymon Michalski");
                heroes.Add("Dawid Zając");
                heroes.Add("Dominik Król");
                break;
            // Ten entries. Accented letters appear only in some first names.
            case "Portugal":
                heroes.Add("Marco Sousa");
                heroes.Add("António Ferreira");
                heroes.Add("José Marques");
                heroes.Add("Carlos Cardoso");
                heroes.Add("Nuno Moreira");
                heroes.Add("Ricardo Gomes");
                heroes.Add("Paulo Matos");
                heroes.Add("Bruno Neves");
                heroes.Add("Manuel Oliveira");
                heroes.Add("David Santos");
                break;
            // Fifteen entries, all plain ASCII; two share the same first name.
            case "Romania":
                heroes.Add("Alexandru Serbanescu");
                heroes.Add("Horia Agarici");
                heroes.Add("Ioan Dicezare");
                heroes.Add("Constantin Cantacuzino");
                heroes.Add("Ion Milu");
                heroes.Add("Victor Vlad");
                heroes.Add("Ion Dragomir");
                heroes.Add("Razvan Nistor");
                heroes.Add("Sebastian Dobrescu");
                heroes.Add("Valentin Munteanu");
                heroes.Add("Ciprian Popa");
                heroes.Add("Bogdan Petrescu");
                heroes.Add("Dorian Mihai");
                heroes.Add("Robert Radu");
                heroes.Add("Eugen Serban");
                break;
            // Eleven entries with letters such as š, ž and á.
            case "Slovakia":
                heroes.Add("Izidor Kovarik");
                heroes.Add("Juraj Marek");
                heroes.Add("Miroslav Hruška");
                heroes.Add("Ondrej Valent");
                heroes.Add("Richard Blažek");
                heroes.Add("Ivan Polák");
                heroes.Add("Vladimír Barta");
                heroes.Add("Róbert Macek");
                heroes.Add("Dávid Galbavý");
                heroes.Add("Andrej Kubiš");
                heroes.Add("Marcel Tóth");
                break;
            // Nineteen entries, the second-largest list in this method. One entry has a hyphen
            // inside a word, so splitting on hyphens would break it apart.
            case "Soviet Union":
                heroes.Add("Ivan Kozhedub");
                heroes.Add("Nikolai Gulayev");
                heroes.Add("Grigori Retchkalov");
                heroes.Add("Dimitri Glinka");
                heroes.Add("Arseny Vorozheykin");
                heroes.Add("Alexander Pokryshkin");
                heroes.Add("Amet-khan Sultan");
                heroes.Add("Kirill Yevstigneyev");
                heroes.Add("Lev Shestakov");
                heroes.Add("Pavel Orlov");
                heroes.Add("Anton Semyonov");
                heroes.Add("Konstantin Morozov");
                heroes.Add("Boris Gorbachev");
                heroes.Add("Viktor Yermakov");
                heroes.Add("Grigori Nikitin");
                heroes.Add("Vasily Volkov");
                heroes.Add("Oleg Smirnov");
                heroes.Add("Ivan Petrov");
                heroes.Add("Sergei Ivanov");
                break;
            // Ten entries. "Spain" and "Spanish Republic" are separate keys, and because matching
            // compares whole strings, neither key is a prefix match for the other.
            case "Spain":
                heroes.Add("Pablo López");
                heroes.Add("Andrés Pérez");
                heroes.Add("Juan Martínez");
                heroes.Add("David Rodríguez");
                heroes.Add("José González");
                heroes.Add("Francisco Díaz");
                heroes.Add("Miguel Herrera");
                heroes.Add("Alejandro Castro");
                heroes.Add("Luis Romero");
                heroes.Add("Jorge Bravo");
                break;
            // Ten entries, returned only for this exact two-word key.
            case "Spanish Republic":
                heroes.Add("Alejandro Sánchez");
                heroes.Add("Gonzalo Martínez");
                heroes.Add("Carlos Gutiérrez");
                heroes.Add("José Nuñez");
                heroes.Add("Andrés Herrera");
                heroes.Add("Fernando Castro");
                heroes.Add("Miguel Ortega");
                heroes.Add("Victor Torres");
                heroes.Add("Ivan Reyes");
                heroes.Add("Jorge Delgado");
                break;
            // Ten entries containing letters such as ö and Å.
            case "Sweden":
                heroes.Add("Victor Lindström");
                heroes.Add("Marcus Pettersson");
                heroes.Add("Karlsson Eriksson");
                heroes.Add("Henrik Bergqvist");
                heroes.Add("Daniel Söderström");
                heroes.Add("Fredrik Persson");
                heroes.Add("William Åberg");
                heroes.Add("Jonas Ekström");
                heroes.Add("Anton Sandberg");
                heroes.Add("Mikael Dahlberg");
                break;
            // Ten entries using Turkish letters such as ğ, ş and dotless ı. The blank lines around
            // them add nothing to the list.
            case "Turkey":
                
                heroes.Add("Serkan Özdemir");
                heroes.Add("Hakan Gür");
                heroes.Add("Yasin Ay");
                heroes.Add("Fatih Korkmaz");
                heroes.Add("Berkay Akbaş");
                heroes.Add("Uğur Taş");
                heroes.Add("Volkan Şen");
                heroes.Add("Furkan Yıldız");
                heroes.Add("Oğuzhan Erdoğan");
                heroes.Add("Sercan Tekin");
                
                break;
            // Fourteen entries. The first five contain a middle initial followed by a period, so
            // these entries have three space-separated parts.
            case "USA":
                heroes.Add("Addison E. Baker");
                heroes.Add("Demas T. Craw");
                heroes.Add("Henry E. Erwin");
                heroes.Add("John L. Jerstad");
                heroes.Add("Pierpont M. Hamilton");
                heroes.Add("Cameron Coleman");
                heroes.Add("Jeremy Ortiz");
                heroes.Add("Logan Sanders");
                heroes.Add("Josiah Diaz");
                heroes.Add("Dominic Peterson");
                heroes.Add("Parker Price");
                heroes.Add("Caleb Ward");
                heroes.Add("Julian Cooper");
                heroes.Add("Seth Gonzales");
                break;
            // Ten entries. This is the last case label; after it, control reaches the return
            // whether or not any label matched.
            case "Yugoslavia":
                heroes.Add("Aleksandar Popović");
                heroes.Add("Andrija Milić");
                heroes.Add("Goran Simić");
                heroes.Add("Danko Stevanović");
                heroes.Add("Boris Đukić");
                heroes.Add("Dejan Pantić");
                heroes.Add("Emil Ranković");
                heroes.Add("Goran Todorović");
                heroes.Add("Hrvoje Vuković");
                heroes.Add("Igor Janković");
                break;
        }
        // Returns the list instance filled above. It is empty when no case matched, so a caller
        // can test Count == 0 to tell an unknown key from a known one.
        return heroes;
    }
}

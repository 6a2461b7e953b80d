/*
 * Maps a country label to a fixed list of hero names and returns that list. The single static
 * method builds a fresh List on every call, fills it from exactly one switch case and hands it
 * back, so callers own the result and can change it without affecting later calls. Matching is by
 * exact label, and a label that matches no case yields an empty list rather than null.
 */
using System.Collections.Generic;
/// <summary>
/// Holds no state and has only a static member, so nothing here needs an instance.
/// </summary>
public class GroundHeroes
{
    /// <summary>
    /// Takes a country label and returns that country's names in the order they are added below.
    /// The label must equal a case label exactly, including capitals and inner spaces, because a
    /// string switch uses ordinary string equality, which is ordinal and case-sensitive; for
    /// example "usa" or "Great  Britain" with two spaces returns an empty list. A null label
    /// matches no case and also gives an empty list.
    /// </summary>
    public static List<string> PopulateAirHeroes(string p_country)
    {
        // Created anew per call so no list is ever shared between callers; it stays empty when no
        // case below runs.
        List<string> _result = new List<string>();

        // There is no default branch: an unknown label skips every case and goes straight to the
        // return with the empty list.
        switch (p_country)
        {
            // "Australia" yields ten names. Every list keeps insertion order, so index 0 of the
            // result is always the first Add under its case.
            case "Australia":
                _result.Add("Lachlan Williams");
                _result.Add("Connor Patel");
                _result.Add("Nathan Wong");
                _result.Add("Cooper Lee");
                _result.Add("Oscar Singh");
                _result.Add("Ethan Li");
                _result.Add("Maxwell Nguyen");
                _result.Add("Joshua Brown");
                _result.Add("Caleb Taylor");
                _result.Add("Blake Mitchell");
                break;
            // "Belgium" yields ten names. Each case ends in break because C# does not allow
            // control to fall from one non-empty case into the next.
            case "Belgium":   
                _result.Add("Lucas Van Damme");
                _result.Add("Simon De Smet");
                _result.Add("Thierry Dubois");
                _result.Add("Maxime Laurent");
                _result.Add("Julien Dupont");
                _result.Add("Nathan Willems");
                _result.Add("Victor Martens");
                _result.Add("Matteo Reynaerts");
                _result.Add("Felix Claes");
                _result.Add("Gabriel Lemmens");
                break;
            // "Bulgaria" yields ten names. Nothing checks for duplicates, within a case or across
            // cases; adding the same string twice would simply keep both entries.
            case "Bulgaria":
                _result.Add("Nikolay Petrov");
                _result.Add("Ivan Ivanov");
                _result.Add("Georgi Dimitrov");
                _result.Add("Stoyan Kolev");
                _result.Add("Dimitar Georgiev");
                _result.Add("Petar Angelov");
                _result.Add("Vladimir Marinov");
                _result.Add("Hristo Petrov");
                _result.Add("Aleksandar Stefanov");
                _result.Add("Martin Popov");
                break;
            // "Canada" yields ten names, none shared with any other case's list.
            case "Canada":
                _result.Add("Nolan Anderson");
                _result.Add("Evan Mitchell");
                _result.Add("Liam MacDonald");
                _result.Add("Owen Fraser");
                _result.Add("Carter Sullivan");
                _result.Add("Tyler Tremblay");
                _result.Add("Gavin Leblanc");
                _result.Add("Blake Robillard");
                _result.Add("Tristan Gagnon");
                _result.Add("Xavier Moreau");
                break;
            // "Croatia" yields ten names. Letters outside ASCII are ordinary characters of a C#
            // string, so they reach the returned list unchanged.
            case "Croatia":
                _result.Add("Mateo Kovačić");
                _result.Add("Luka Modrić");
                _result.Add("Ivan Perišić");
                _result.Add("Marko Jurić");
                _result.Add("Filip Novak");
                _result.Add("Stjepan Vuković");
                _result.Add("Josip Matić");
                _result.Add("Ante Šimić");
                _result.Add("Davor Kovačević");
                _result.Add("Marin Tomić");
                break;
            // "China" yields ten names. It follows "Croatia" rather than preceding it; case order
            // has no effect, since only the one matching label runs.
            case "China":
                _result.Add("Yi Chen");
                _result.Add("Wei Liu");
                _result.Add("Jun Wang");
                _result.Add("Lei Zhang");
                _result.Add("Xiao Li");
                _result.Add("Ming Huang");
                _result.Add("Tao Lin");
                _result.Add("Cheng Wu");
                _result.Add("Yuan Zhao");
                _result.Add("Jian Guo");
                break;
            // "Denmark" yields ten names, again with letters outside ASCII kept as written.
            case "Denmark":
                _result.Add("Anders Nielsen");
                _result.Add("Mads Jensen");
                _result.Add("Lars Pedersen");
                _result.Add("Christian Andersen");
                _result.Add("Søren Larsen");
                _result.Add("Jesper Kristensen");
                _result.Add("Thomas Rasmussen");
                _result.Add("Henrik Olesen");
                _result.Add("Nikolaj Poulsen");
                _result.Add("Frederik Hansen");
                break;
            // "Finland" yields ten names.
            case "Finland":
                _result.Add("Eero Virtanen");
                _result.Add("Antti Koskinen");
                _result.Add("Jani Järvinen");
                _result.Add("Mikko Nieminen");
                _result.Add("Timo Lahtinen");
                _result.Add("Juha Laine");
                _result.Add("Marko Rantanen");
                _result.Add("Pasi Huhtala");
                _result.Add("Tapani Karjalainen");
                _result.Add("Ari Mäkinen");
                break;
            // "France" yields ten names.
            case "France":
                _result.Add("Rémi Dubois");
                _result.Add("Antoine Leroy");
                _result.Add("Lucas Martin");
                _result.Add("Théo Lefebvre");
                _result.Add("Gabriel Dupont");
                _result.Add("Hugo Laurent");
                _result.Add("Matteo Girard");
                _result.Add("Enzo Moreau");
                _result.Add("Nathan Rousseau");
                _result.Add("Louis Bonnet");
                break;
            // "Greece" yields ten names.
            case "Greece":
                _result.Add("Nikos Papadopoulos");
                _result.Add("Dimitris Georgiou");
                _result.Add("Yiannis Antoniou");
                _result.Add("Kostas Ioannou");
                _result.Add("Panos Konstantinidis");
                _result.Add("Giorgos Papadakis");
                _result.Add("Vasilis Karagiannis");
                _result.Add("Thanasis Katsaros");
                _result.Add("Marios Tsakalidis");
                _result.Add("Takis Christopoulos");
                break;
            // "Great Britain" yields fourteen names, more than the usual ten; the label has one
            // inner space that callers must pass exactly as written.
            case "Great Britain":
                _result.Add("John Edmondson");
                _result.Add("Lionel Queripel");
                _result.Add("Peter Wright");
                _result.Add("William Sidney");
                _result.Add("Augustus Newman");
                _result.Add("Jack Thompson");
                _result.Add("Harry Patel");
                _result.Add("Oliver Williams");
                _result.Add("Charlie Hughes");
                _result.Add("George Robinson");
                _result.Add("William Green");
                _result.Add("Thomas Wright");
                _result.Add("James Mitchell");
                _result.Add("Daniel Cook");
                break;
            // "Hungary" yields ten names.
            case "Hungary":
                _result.Add("Ádám Varga");
                _result.Add("Bence Kovács");
                _result.Add("Csaba Tóth");
                _result.Add("Dávid Nagy");
                _result.Add("Endre Szabó");
                _result.Add("Ferenc Kiss");
                _result.Add("Gábor Farkas");
                _result.Add("Hunor Horváth");
                _result.Add("István Papp");
                _result.Add("János Molnár");
                break;
            // "Italy" yields ten names.
            case "Italy":
                _result.Add("Giovanni Ricci");
                _result.Add("Marco De Luca");
                _result.Add("Luca Ferrari");
                _result.Add("Antonio Romano");
                _result.Add("Francesco Moretti");
                _result.Add("Alessandro Conti");
                _result.Add("Matteo Barbieri");
                _result.Add("Giuseppe Russo");
                _result.Add("Lorenzo Bianchi");
                _result.Add("Davide Martini");
                break;
            // "Japan" yields fifteen names, so code using the result should read its Count rather
            // than assume ten.
            case "Japan":
                _result.Add("Hatazo Adachi");
                _result.Add("Shoichi Yokoi");
                _result.Add("Masanobu Tsuji");
                _result.Add("Hayao Tada ");
                _result.Add("Hisaichi Terauchi");
                _result.Add("Kaito Takahashi");
                _result.Add("Haruki Nakamura");
                _result.Add("Ryota Tanaka");
                _result.Add("Renjiro Suzuki");
                _result.Add("Hiroto Yamamoto");
                _result.Add("Kenjiro Sato");
                _result.Add("Daichi Watanabe");
                _result.Add("Yuto Kobayashi");
                _result.Add("Tatsuya Ito");
                _result.Add("Shohei Inoue");                
                break;
            // This label yields thirty-one names, the longest list in the method; its label also
            // contains a space that must be matched exactly.
            case "Nazi Germany":
                _result.Add("Adolf Abel");
                _result.Add("Arnulf Abele");
                _result.Add("Ernst von Leyser");
                _result.Add("Erwin Vierow");
                _result.Add("Rudolf Veiel");
                _result.Add("Friedrich Anding");
                _result.Add("Fritz Amling");
                _result.Add("Georg Audenrieth");
                _result.Add("Hinrich Ahrens");
                _result.Add("Georg Lindemann");
                _result.Add("Georg Einhoff");
                _result.Add("Gustav Altman");
                _result.Add("Gustav Alvermann");
                _result.Add("Johannes Austermann");
                _result.Add("Josef Ehinger");
                _result.Add("Rudolf Albust");
                _result.Add("Rudolf Altstadt");
                _result.Add("Siegfried Amerkamp");
                _result.Add("Walter Eggers");
                _result.Add("Hannibal von Lüttichau");
                _result.Add("Wilhelm Ahrens");
                _result.Add("Matthias Wagner");
                _result.Add("Lukas Becker");
                _result.Add("Jonas Müller");
                _result.Add("Felix Schmidt");
                _result.Add("Niklas Schneider");
                _result.Add("Julian Fischer");
                _result.Add("Leonard Richter");
                _result.Add("Fabian Weber");
                _result.Add("Benjamin Schäfer");
                _result.Add("Maximilian Schwarz");
                break;
            // "Norway" yields ten names.
            case "Norway":
                _result.Add("Erik Johansen");
                _result.Add("Andreas Olsen");
                _result.Add("Nikolai Larsen");
                _result.Add("Henrik Andersen");
                _result.Add("Ole Kristiansen");
                _result.Add("Mathias Pedersen");
                _result.Add("Sander Nilsen");
                _result.Add("Jonas Berg");
                _result.Add("Martin Solberg");
                _result.Add("Viktor Haugen");
                break;
            // "New Zealand" yields ten names; as with the other two-word labels, the single space
            // is part of the match.
            case "New Zealand":
                _result.Add("Oscar Bennett");
                _result.Add("Eliot Patel");
                _result.Add("Cameron White");
                _result.Add("Harper Johnston");
                _result.Add("Finnley Singh");
                _result.Add("Archie Thomson");
                _result.Add("Jaxon Walker");
                _result.Add("Blake Hughes");
                _result.Add("Lincoln Palmer");
                _result.Add("Ryder Taylor");
                break;
            // "Netherlands" yields ten names.
            case "Netherlands":
                _result.Add("Bram Jansen");
                _result.Add("Thijs van der Meer");
                _result.Add("Lucas de Vries");
                _result.Add("Finn Bakker");
                _result.Add("Daan Visser");
                _result.Add("Noah van Dijk");
                _result.Add("Sem Hendriks");
                _result.Add("Luuk Kuijpers");
                _result.Add("Gijs van den Bosch");
                _result.Add("Tijn Schouten");
                break;
            // "Poland" yields ten names.
            case "Poland":
                _result.Add("Kamil Nowak");
                _result.Add("Michał Kowalski");
                _result.Add("Piotr Wiśniewski");
                _result.Add("Tomasz Dąbrowski");
                _result.Add("Mateusz Lewandowski");
                _result.Add("Adam Woźniak");
                _result.Add("Bartosz Kamiński");
                _result.Add("Damian Kozłowski");
                _result.Add("Karol Jankowski");
                _result.Add("Marek Wojciechowski");
                break;
            // "Portugal" yields ten names.
            case "Portugal":
                _result.Add("Tiago Fernandes");
                _result.Add("Gonçalo Martins");
                _result.Add("Pedro Costa");
                _result.Add("Hugo Pereira");
                _result.Add("Miguel Oliveira");
                _result.Add("Rui Silva");
                _result.Add("João Rodrigues");
                _result.Add("Daniel Almeida");
                _result.Add("Luís Santos");
                _result.Add("André Carvalho");
                break;
            // "Romania" yields ten names.
            case "Romania":
                _result.Add("Radu Popescu");
                _result.Add("Marius Ionescu");
                _result.Add("Alexandru Marinescu");
                _result.Add("Cristian Stanescu");
                _result.Add("Adrian Dumitrescu");
                _result.Add("Gabriel Stoica");
                _result.Add("Costin Neagu");
                _result.Add("Florin Gheorghiu");
                _result.Add("Sorin Andreescu");
                _result.Add("Dan Moldovan");
                break;
            // "Soviet Union" yields fourteen names.
            case "Soviet Union":
                _result.Add("Ivan Sereda");
                _result.Add("Lyudmila Pavlichenko");
                _result.Add("Zinoviy Kolobanov");
                _result.Add("Semen Nomokonov");
                _result.Add("Vladimir Petrov");
                _result.Add("Dmitri Ivanov");
                _result.Add("Sergei Popov");
                _result.Add("Nikolai Kuznetsov");
                _result.Add("Alexei Sokolov");
                _result.Add("Mikhail Romanov");
                _result.Add("Andrei Volkov");
                _result.Add("Igor Smirnov");
                _result.Add("Yuri Fedorov");
                _result.Add("Anatoly Voronin");
                break;
            // "Spain" yields fifteen names. It and "Spanish Republic" are separate labels with
            // separate lists, so passing one never returns the other's names; the shallower
            // indentation of its Add lines has no effect.
            case "Spain":
            _result.Add("Diego Sánchez");
            _result.Add("Javier Martínez");
            _result.Add("Pablo Rodríguez");
            _result.Add("Carlos López");
            _result.Add("Juan García");
            _result.Add("Miguel Fernández");
            _result.Add("Alejandro Gómez");
            _result.Add("José Pérez");
            _result.Add("Daniel Díaz");
            _result.Add("Adrián Ruiz");
            _result.Add("David Hernández");
            _result.Add("Sergio Moreno");
            _result.Add("Álvaro Jiménez");
            _result.Add("Fernando Castro");
            _result.Add("Rubén Morales");
                break;
            // "Spanish Republic" yields ten names.
            case "Spanish Republic":
                _result.Add("Diego López");
                _result.Add("Santiago Morales");
                _result.Add("Hector Vargas");
                _result.Add("Pablo Ruiz");
                _result.Add("Daniel Fernandez");
                _result.Add("Adrián Ramos");
                _result.Add("Javier Moreno");
                _result.Add("Mario Jimenez");
                _result.Add("Rubén Alonso");
                _result.Add("Sergio Medina");
                break;
            // "Sweden" yields ten names.
            case "Sweden":
                _result.Add("Erik Lundqvist");
                _result.Add("Oskar Nilsson");
                _result.Add("Lars Andersson");
                _result.Add("Johan Svensson");
                _result.Add("Gustav Johansson");
                _result.Add("Nils Karlsson");
                _result.Add("Axel Gustafsson");
                _result.Add("Emil Lindberg");
                _result.Add("Simon Berggren");
                _result.Add("Felix Öberg");
                break;
            // "Slovakia" yields ten names.
            case "Slovakia":
                _result.Add("Adam Novák");
                _result.Add("Matúš Kováč");
                _result.Add("Peter Varga");
                _result.Add("Michal Horváth");
                _result.Add("Tomáš Urban");
                _result.Add("Lukáš Tomčo");
                _result.Add("Martin Gregor");
                _result.Add("Marek Šimko");
                _result.Add("Ján Fabian");
                _result.Add("Štefan Kratochvíl");
                break;
            // "Turkey" yields ten names.
            case "Turkey":
                _result.Add("Eren Çelik");
                _result.Add("Kaan Yılmaz");
                _result.Add("Barış Demir");
                _result.Add("Can Arslan");
                _result.Add("Emir Öztürk");
                _result.Add("Onur Kaya");
                _result.Add("Mert Aksoy");
                _result.Add("Deniz Aydın");
                _result.Add("Tolga Kocaman");
                _result.Add("Burak Şahin");
                break;
            // "USA" yields ten names; the label is all capitals and is matched only as written.
            case "USA":
                _result.Add("Adrian Rivera");
                _result.Add("Brandon Martinez");
                _result.Add("Derek Sullivan");
                _result.Add("Nathaniel Barnes");
                _result.Add("Connor Edwards");
                _result.Add("Gavin Patterson");
                _result.Add("Austin Mitchell");
                _result.Add("Tristan Nguyen");
                _result.Add("Hunter Robinson");
                _result.Add("Dylan Gray");
                break;
            // "Yugoslavia" yields ten names and is the last case before the return.
            case "Yugoslavia":
                _result.Add("Bojan Petrović");
                _result.Add("Luka Jovanović");
                _result.Add("Nikola Stojanović");
                _result.Add("Marko Tomić");
                _result.Add("Stefan Đorđević");
                _result.Add("Ivan Milenković");
                _result.Add("Filip Nikolić");
                _result.Add("Miloš Ilić");
                _result.Add("Dimitrije Marković");
                _result.Add("Vladimir Pavlović");                                                                            
                break;            
        }

       
        // Returned even when empty, so callers can test Count instead of checking for null.
        return _result;
    }

}

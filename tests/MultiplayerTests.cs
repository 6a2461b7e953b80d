/*
 * Runs the multiplayer parts of the game against a server process. OnlineServer is an xUnit
 * collection fixture: one instance per process serves every class marked
 * [Collection("Multiplayer")], and those classes run one after another. MultiplayerTests plays
 * each user as a fresh start of the program through Menu, SignUp and SignIn, and collects
 * message-box texts through Engine.TextShown. MultiplayerRealtimeTests records the RPCs sent over
 * Photon and the console output. It replays recorded bytes into the handlers of a reloaded game.
 * User names get a random suffix because accounts stay on the shared server from test to test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Host;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The online game server's stand-in (stubs/GameServer), started for the multiplayer tests on a
    /// free port of 127.0.0.1 that Play points the game at, and stopped after them (it also ends by
    /// itself if the test process dies).
    /// </summary>
    public sealed class OnlineServer : IDisposable
    {
        /// <summary>
        /// Chosen once per test process. A listener on port 0 gets a free port from the system,
        /// which is read and then released for the server to bind.
        /// </summary>
        public static readonly int Port = FreePort();
        readonly Process _server;
        /// <summary>
        /// The server's stdout lines, added from the reader thread and read by Pin, so every access
        /// takes the lock.
        /// </summary>
        readonly List<string> _output = new List<string>();

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The server's build, next to the tests' (built with them: tests/Game.Tests.csproj).</summary>
        static string ServerDll()
        {
            // Given a test folder of repo/tests/bin/<config>/<tfm>, config is the <config> name
            // and four levels up give the repo root.
            var here = Path.GetDirectoryName(typeof(OnlineServer).Assembly.Location);
            var config = Path.GetFileName(Path.GetDirectoryName(here));
            // Four GetDirectoryName steps: <tfm>, <config>, bin, tests, which leaves the repo
            // folder.
            var repo = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(here))));
            var candidates = new[]
            {
                Path.Combine(here, "..", "..", "GameServer", Path.GetFileName(here), "GameServer.dll"),   // --artifacts-path layout
                Path.Combine(repo, "stubs", "GameServer", "bin", config, Path.GetFileName(here), "GameServer.dll"),
            };
            // Returns the first path that exists; if none does, the exception lists every path it
            // tried.
            return candidates.FirstOrDefault(File.Exists) ?? throw new FileNotFoundException("GameServer.dll not built: " + string.Join(", ", candidates));
        }

        public OnlineServer()
        {
            // DOTNET_HOST_PATH, when the test host sets it, names the dotnet executable; otherwise
            // "dotnet" is looked up on the PATH. Redirecting output needs UseShellExecute false.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            // ArgumentList passes each value as its own argument: the server dll, the port, and
            // this process's id.
            foreach (var arg in new[] { ServerDll(), Port.ToString(), Environment.ProcessId.ToString() }) start.ArgumentList.Add(arg);
            _server = Process.Start(start);
            // The handler is attached before BeginOutputReadLine so no line is lost; null Data
            // marks the end of the stream.
            _server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.Add(e.Data); };
            _server.BeginOutputReadLine();
            // Stderr is drained but not kept, so a full pipe cannot block the server.
            _server.BeginErrorReadLine();
            var clock = Stopwatch.StartNew();
            // Polls every 100 ms until a TCP connect succeeds. The filter stops catching after 30
            // s or once the server exits, so the error then fails the fixture.
            while (true)
            {
                try { using var client = new TcpClient(); client.Connect(IPAddress.Loopback, Port); return; }
                catch (SocketException) when (clock.ElapsedMilliseconds < 30000 && !_server.HasExited) { System.Threading.Thread.Sleep(100); }
            }
        }

        /// <summary>The PIN of the user's last password request: the stand-in sends no mail, it prints the PIN.</summary>
        public string Pin(string user)
        {
            // Tries for up to 5 s, every 50 ms, since the server prints the line a little after
            // the request.
            for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 5000; System.Threading.Thread.Sleep(50))
                lock (_output)
                {
                    // The last matching line is the newest request. The space after the name keeps
                    // a name from matching a longer one that starts with it.
                    var line = _output.LastOrDefault(l => l.StartsWith("PIN for " + user + " "));
                    // The PIN is the text after the last space: for a line "PIN for user0f3a9c21
                    // 4821", the result is "4821".
                    if (line != null) return line.Substring(line.LastIndexOf(' ') + 1);
                }
            throw new TimeoutException("no PIN printed for " + user);
        }

        public void Dispose()
        {
            // Kill(true) also ends the server's child processes; the wait is capped at 5 s.
            if (!_server.HasExited) _server.Kill(true);
            _server.WaitForExit(5000);
            _server.Dispose();
        }
    }

    /// <summary>
    /// Binds the collection name to the fixture, so xUnit creates one OnlineServer for every class
    /// in the collection and passes it to their constructors.
    /// </summary>
    [CollectionDefinition("Multiplayer")]
    public class MultiplayerCollection : ICollectionFixture<OnlineServer> { }

    /// <summary>
    /// The online (play-by-mail) game: two users, each a start of the program (same persistent
    /// data folder, each typing their own name and password), through the server's stand-in.
    /// </summary>
    [Collection("Multiplayer")]
    public class MultiplayerTests : IDisposable
    {
        // The texts that message boxes (UIManager.ShowMessage) showed during the test.
        readonly List<string> _shown = new List<string>();
        /// <summary>
        /// Kept in a field so Dispose removes the same delegate; Engine.TextShown is static, and
        /// xUnit builds a new instance for each test.
        /// </summary>
        readonly Action<UnityEngine.Object, string> _onShown;
        readonly OnlineServer _server;
        public MultiplayerTests(OnlineServer server)
        {
            _server = server;
            // Only texts set on objects whose path contains "MessageBox" count, so other labels
            // the menu writes are ignored.
            _onShown = (o, text) => { if (o is UnityEngine.Component c && Engine.PathOf(c.gameObject).Contains("MessageBox")) _shown.Add(text); };
            Engine.TextShown += _onShown;
        }
        public void Dispose() => Engine.TextShown -= _onShown;

        /// <summary>
        /// Adds 8 hex digits of a new Guid, since the server keeps accounts from earlier tests and
        /// runs.
        /// </summary>
        internal static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);
        static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        static string Tr(string key) => LocalizationManager.Translate(key);

        /// <summary>A start of the program with the multiplayer panel open, the user signed in if named.</summary>
        internal static Steps Menu(string user = null)
        {
            var s = Play.Start();
            s.Do("MainMenu.OpenMultiplayerPanel()");
            // Every account made by SignUp has the password "pw-" plus its name, so Menu can sign
            // in with the name alone.
            if (user != null) SignIn(s, user, "pw-" + user);
            return s;
        }

        internal static void SignUp(Steps s, string user)
        {
            s.Do("MultiplayerMenu.signup_username_inputfield = \"" + user + "\"");
            s.Do("MultiplayerMenu.signup_password_inputfield = \"pw-" + user + "\"");
            // The email is built from the user name; the password-reset test later relies on this.
            s.Do("MultiplayerMenu.signup_email_inputfield = \"" + user + "@example.com\"");
            s.Do("MultiplayerMenu.eula_toggle = true");
            s.Do("MultiplayerMenu.SignUp()");
            // The half-second waits give the server time to answer before the test reads any
            // result.
            s.Do("wait 0.5");
        }

        internal static void SignIn(Steps s, string user, string password)
        {
            s.Do("MultiplayerMenu.signin_username_inputfield = \"" + user + "\"");
            s.Do("MultiplayerMenu.signin_password_inputfield = \"" + password + "\"");
            s.Do("MultiplayerMenu.SignIn()");
            s.Do("wait 0.5");
        }

        /// <summary>A text of a game's slot in the lobby's list (the slot is named by the game's id).</summary>
        static string SlotText(Steps s, string id, string text) =>
            s.Get<string>("MultiplayerMenu.parent.Find(\"" + id + "/" + text + "\").GetComponent(TMPro.TextMeshProUGUI).text");

        /// <summary>The first user hosts a two-player game (both human, Player1 first) on the first shipped map; its id.</summary>
        static string HostGame(Steps s)
        {
            s.Do("MultiplayerMenu.SetFilter(\"host\")");
            // The host takes the first quick-game map, which the test later expects to be "Border
            // Skirmish".
            s.Do("MultiplayerMenu.MapChoice(MainMenu.listOfAllMapsQuickGame[0].FullName)");
            const string slots = "MultiplayerMenu.playerInfoContainer_Transform.Find";
            // Value 1 makes both seats human, so a second user can join.
            s.Do(slots + "(\"Player1/AI or human\").GetComponent(TMPro.TMP_Dropdown).value = 1");
            s.Do(slots + "(\"Player2/AI or human\").GetComponent(TMPro.TMP_Dropdown).value = 1");
            // One seat must play first; without that the host button is not expected to show.
            s.Do(slots + "(\"Player1/Plays first\").GetComponent(UnityEngine.UI.Toggle).isOn = true");
            Assert.True(s.Get<bool>("MultiplayerMenu.hostPBEM_button.activeSelf"));
            s.Do("MultiplayerMenu.Host()");
            s.Do("wait 0.5");
            // After hosting, the loaded map holds the id the server gave the game; the lobby's
            // rows are named after it.
            return GameData.GetInstance().map.ID;
        }

        /// <summary>The second user finds the game in the open list and joins it.</summary>
        static void Join(Steps s, string id)
        {
            s.Do("MultiplayerMenu.SetFilter(\"open\")");
            // Clicks the lobby row named after the game's id to select it.
            s.Do("click " + id);
            Assert.True(s.Get<bool>("MultiplayerMenu.join_button.activeSelf"));
            s.Do("MultiplayerMenu.JoinOpenGame()");
            // A longer wait, since joining loads the game scene.
            s.Do("wait 1");
        }

        /// <summary>Plays: moves the current player's first ground unit that can move to a free tile there; the unit and where it went.</summary>
        static (int unit, int x, int y) MoveAUnit(Steps s)
        {
            const string T = "GameData.GetInstance().map.TilesTable";
            // Ground units on the map: not in reserve, with a game object, and the ground occupant
            // of their own tile. ToList fixes the list before any move changes it.
            foreach (var unit in Turns.currPlayer.ListOfUnits.Where(u => !u.IsReserve && u.unitGO != null && u.unitGO.tileGO.groundUnitGO == u.unitGO).ToList())
            {
                var from = unit.unitGO.tileGO.tile;
                s.Do(T + "[" + from.PosX + "," + from.PosY + "].tileGO.groundUnitGO.SelectUnit(true)");
                // The first reachable tile with no ground unit; a unit with none is skipped.
                var to = MapGO.selectedUnitGO.listOfpotentialTiles.FirstOrDefault(t => t.groundUnitGO == null)?.tile;
                if (to == null) continue;
                s.Do("MapGO.clickedTile = " + T + "[" + to.PosX + "," + to.PosY + "].tileGO");
                s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
                s.Do("wait 1");
                // The unit must stand on the target tile once the move has run.
                Assert.Same(unit, to.GroundUnit);
                return (unit.ID, to.PosX, to.PosY);
            }
            throw new InvalidOperationException("no unit of " + Turns.currPlayer.Name + " can move");
        }

        /// <summary>Ends the turn (answering the end-of-turn question); the game uploads it and goes back to the menu.</summary>
        static void EndTurn(Steps s)
        {
            // The end-turn question does not always come, so it is only answered when a window is
            // open.
            s.Do("Turns.ButtonNextTurn()");
            if (StaticClass.activeConfirmationWindow != null) s.Do("click Confirmation window/yes_button");
            // Waits up to 20 × 0.5 s = 10 s for the upload and the return to the menu.
            for (int i = 0; i < 20 && Scene != "MainMenu"; i++) s.Do("wait 0.5");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void TwoUsersHostJoinPlayInTurnResignAfterTurnFiveAndDeleteTheAccount()
        {
            // Both names are unique, so the accounts are new on the shared server.
            string host = Unique("host"), guest = Unique("guest");
            var s = Menu();
            SignUp(s, host);
            SignIn(s, host, "pw-" + host);
            Assert.True(s.Get<bool>("MultiplayerMenu.lobbies_panel.activeSelf"));
            // The settings file keeps no password, and the next start signs in with what it keeps.
            Assert.DoesNotContain("pw-" + host, File.ReadAllText(Path.Combine(Play.DataPath, "playerSettings.sav")));
            // After the restart, SignIn is called with empty fields, so it has to use what the
            // settings file kept.
            s = Play.Restart();
            s.Do("MainMenu.OpenMultiplayerPanel()");
            s.Do("MultiplayerMenu.SignIn()");
            s.Do("wait 0.5");
            Assert.True(s.Get<bool>("MultiplayerMenu.lobbies_panel.activeSelf"));
            string id = HostGame(s);
            Assert.Contains(Tr("info-game hosted"), _shown);
            Assert.Equal(host, SlotText(s, id, "Map host"));
            Assert.Equal("Border Skirmish", SlotText(s, id, "Map name"));

            // The second user: signs up, finds the game in the open list, joins it and gets the map.
            s = Menu();
            // The guest is a new start in the same data folder, signing in with its own account.
            SignUp(s, guest);
            SignIn(s, guest, "pw-" + guest);
            Join(s, id);
            Assert.Equal("Game", Scene);
            Assert.Equal(id, GameData.GetInstance().map.ID);
            Assert.Equal(host, GameData.GetInstance().map.Player1);
            Assert.Equal(guest, GameData.GetInstance().map.Player2);
            // The guest's side moves first, so "Player1" is current right after joining.
            Assert.Equal("Player1", Turns.currPlayer.Name);
            s.Do("MapGO.instance.StartScenario()");
            var guestMove = MoveAUnit(s);
            EndTurn(s);

            // Each continues the game when it is their turn and ends it (the host plays Player2), up to the
            // guest's turn 5.
            var hostMove = (unit: 0, x: 0, y: 0);
            // Turns alternate: even plays are the host as Player2, odd plays the guest as Player1.
            for (int play = 0; ; play++)
            {
                // play 0 is the host, play 1 the guest, and so on; the loop has no end condition
                // of its own and only breaks at the guest's turn 5.
                var (user, player) = play % 2 == 0 ? (host, "Player2") : (guest, "Player1");
                s = Menu(user);
                s.Do("MultiplayerMenu.SetFilter(\"awaiting\")");
                // The awaiting list must name the user whose turn it is.
                Assert.Equal(user, SlotText(s, id, "Player's turn"));
                s.Do("click " + id);
                Assert.True(s.Get<bool>("MultiplayerMenu.continue_button.activeSelf"));
                s.Do("MultiplayerMenu.ContinueGame()");
                s.Do("wait 1");
                Assert.Equal("Game", Scene);
                Assert.Equal(player, Turns.currPlayer.Name);
                // (play + 1) / 2 + 1 gives turn 1 for play 0, 2 for plays 1 and 2, 3 for plays 3
                // and 4, and 5 for play 7, the guest's stop.
                Assert.Equal((play + 1) / 2 + 1, GameData.GetInstance().map.turnCount);
                // The other user's moves came with the game.
                Assert.Equal(guestMove.unit, GameData.GetInstance().map.TilesTable[guestMove.x, guestMove.y].GroundUnit?.ID);
                // Only the first two moves are made, so each later load must still show both units
                // where they went.
                if (play > 0) Assert.Equal(hostMove.unit, GameData.GetInstance().map.TilesTable[hostMove.x, hostMove.y].GroundUnit?.ID);
                // Closes the end-turn panel that the game shows when it loads.
                s.Do("Turns.CloseEndTurnPanel()");
                // Stops at the guest's turn 5, before any move, so the resign below is allowed.
                if (user == guest && GameData.GetInstance().map.turnCount == 5) break;
                // Only the host's first turn moves a unit; later turns just end.
                if (play == 0) hostMove = MoveAUnit(s);
                EndTurn(s);
            }

            // The guest resigns.
            s.Do("UIManager.ResignMultiplayerGame()");
            // After turn 5 the resign goes through: the game is over and counts as a defeat for
            // the guest.
            s.Do("wait 0.5");
            Assert.True(MapGO.isOver);
            Assert.Equal(EndGameResults.DEFEAT, UIManager.matchResult);

            // The game shows as archived, with the winner.
            s = Menu(host);
            // The archived list shows the host as winner and the guest as loser.
            s.Do("MultiplayerMenu.SetFilter(\"archived\")");
            Assert.Equal(host, SlotText(s, id, "Winner"));
            Assert.Equal(guest, SlotText(s, id, "Loser"));
            // The players' leaderboard: the host's row, with the game won.
            s.Do("MultiplayerMenu.SetFilter(\"players\")");
            // The players' list is loaded from the server, hence the wait.
            s.Do("wait 0.5");
            var rows = s.Get<UnityEngine.Transform>("MultiplayerMenu.parent");
            string Text(UnityEngine.Transform row, string column) => row.Find(column).GetComponent<TMPro.TextMeshProUGUI>().text;
            // Single fails if the host has no row or more than one.
            var hostRow = Enumerable.Range(0, rows.childCount).Select(rows.GetChild).Single(r => Text(r, "Username") == host);
            // The first game of a new account: one win, no loss.
            Assert.Equal(("1", "0"), (Text(hostRow, "Won"), Text(hostRow, "Lost")));

            // The guest deletes the account: signing in with it again finds no such user.
            s = Menu();
            // The delete panel asks for the name and password again.
            s.Do("MultiplayerMenu.OpenDeleteAccountPanel()");
            s.Do("MultiplayerMenu.deleteAccount_username_inputfield = \"" + guest + "\"");
            s.Do("MultiplayerMenu.deleteAccount_password_inputfield = \"pw-" + guest + "\"");
            s.Do("MultiplayerMenu.DeleteAccount()");
            s.Do("wait 0.5");
            // Deleting also clears the user name kept in the settings.
            Assert.Null(PlayerSettings.GetInstance().Username);
            // Clears earlier messages, so the check below sees only the answer to this sign-in.
            _shown.Clear();
            SignIn(s, guest, "pw-" + guest);
            Assert.Contains(Tr("error-missing user"), _shown);
        }

        [Fact]
        public void WrongPasswordIsRefusedOnSignInAndOnDeletingTheAccount()
        {
            string user = Unique("user");
            var s = Menu();
            SignUp(s, user);
            // A fresh start, then a sign-in with the wrong password.
            s = Menu();
            SignIn(s, user, "not-the-password");
            Assert.Contains(Tr("error-invalid password"), _shown);
            Assert.False(s.Get<bool>("MultiplayerMenu.lobbies_panel.activeSelf"));
            _shown.Clear();
            // A wrong password is refused for deleting the account too.
            s.Do("MultiplayerMenu.OpenDeleteAccountPanel()");
            s.Do("MultiplayerMenu.deleteAccount_username_inputfield = \"" + user + "\"");
            s.Do("MultiplayerMenu.deleteAccount_password_inputfield = \"not-the-password\"");
            s.Do("MultiplayerMenu.DeleteAccount()");
            s.Do("wait 0.5");
            Assert.Contains(Tr("error-invalid password"), _shown);
            _shown.Clear();
            // The account survives both refusals and still signs in with the right password.
            SignIn(s, user, "pw-" + user);
            Assert.DoesNotContain(Tr("error-invalid password"), _shown);
            Assert.DoesNotContain(Tr("error-missing user"), _shown);
            Assert.True(s.Get<bool>("MultiplayerMenu.lobbies_panel.activeSelf"));
        }

        [Fact]
        public void ForgottenPasswordIsResetWithTheMailedPin()
        {
            string user = Unique("user");
            var s = Menu();
            SignUp(s, user);
            s = Menu();
            s.Do("MultiplayerMenu.ManageResetPanel()");
            s.Do("MultiplayerMenu.username_reset_inputfield = \"" + user + "\"");
            // The name exists, but the email is not the one it signed up with.
            s.Do("MultiplayerMenu.email_reset_inputfield = \"someone@example.com\"");
            s.Do("MultiplayerMenu.RequestNewPassword()");
            s.Do("wait 0.5");
            // The wrong email is refused with its own message.
            Assert.Contains(Tr("error-invalid email"), _shown);
            _shown.Clear();

            // The email SignUp used: the name, then the domain.
            s.Do("MultiplayerMenu.email_reset_inputfield = \"" + user + "@example.com\"");
            s.Do("MultiplayerMenu.RequestNewPassword()");
            s.Do("wait 0.5");
            // A right request shows no message box; the PIN is read from the server's output.
            Assert.Empty(_shown);
            s.Do("MultiplayerMenu.new_password_inputfield = \"new-secret\"");
            s.Do("MultiplayerMenu.new_password_confirmation_inputfield = \"new-secret\"");
            // Pin waits for the server line and takes the newest PIN for this user.
            s.Do("MultiplayerMenu.pin_inputfield = \"" + _server.Pin(user) + "\"");
            s.Do("MultiplayerMenu.SetNewPassword()");
            s.Do("wait 0.5");
            Assert.Contains(Tr("info-password reset"), _shown);
            // A successful reset shows its message and closes the reset panel.
            Assert.False(s.Get<bool>("MultiplayerMenu.password_reset_panel.activeSelf"));

            // The old password no longer works, the new one does.
            SignIn(s, user, "pw-" + user);
            Assert.Contains(Tr("error-invalid password"), _shown);
            SignIn(s, user, "new-secret");
            Assert.True(s.Get<bool>("MultiplayerMenu.lobbies_panel.activeSelf"));
        }

        [Fact]
        public void SigningUpWithATakenNameIsRefused()
        {
            string user = Unique("user");
            var s = Menu();
            SignUp(s, user);
            Assert.DoesNotContain(Tr("error-username email taken"), _shown);
            // A second start signing up with the same name must be refused.
            s = Menu();
            SignUp(s, user);
            Assert.Contains(Tr("error-username email taken"), _shown);
        }

        [Fact]
        public void ResigningBeforeTurnFiveIsRefused()
        {
            string host = Unique("host"), guest = Unique("guest");
            var s = Menu();
            SignUp(s, host);
            SignIn(s, host, "pw-" + host);
            string id = HostGame(s);
            s = Menu();
            SignUp(s, guest);
            SignIn(s, guest, "pw-" + guest);
            Join(s, id);
            // The guest starts its first turn, long before turn 5.
            s.Do("MapGO.instance.StartScenario()");
            s.Do("UIManager.ResignMultiplayerGame()");
            s.Do("wait 0.5");
            // Resigning before turn 5 is refused: the game goes on and stays in the game scene.
            Assert.Contains(Tr("error-cannot surrender pbem"), _shown);
            Assert.False(MapGO.isOver);
            Assert.Equal("Game", Scene);
        }

        [Fact]
        public void TheOpenGamesTabChosenFromARealtimeRoomLeavesTheRoomAndListsTheOpenGames()
        {
            string host = Unique("host");
            var s = Menu();
            SignUp(s, host);
            SignIn(s, host, "pw-" + host);
            // A play-by-mail game is hosted first, so the open list has a row to show.
            string id = HostGame(s);
            s.Do("MultiplayerMenu.SetFilter(\"host\")");
            s.Do("MultiplayerMenu.MapChoice(MainMenu.listOfAllMapsQuickGame[0].FullName)");
            // A realtime room is created on the same map.
            s.Do("MultiplayerMenu.CreateRoom()");
            s.Do("wait 0.5");
            Assert.True(Photon.Pun.PhotonNetwork.InRoom);

            // Switching to the open games tab must leave the room and list the hosted game.
            s.Do("MultiplayerMenu.SetFilter(\"open\")");
            s.Do("wait 0.5");
            Assert.False(Photon.Pun.PhotonNetwork.InRoom);
            Assert.Equal(host, SlotText(s, id, "Map host"));
        }

        [Fact]
        public void JoiningAGameAnotherUserJoinedFirstShowsAnErrorAndStaysInTheMenu()
        {
            // Three accounts: the host, the guest who takes the seat, and a late user who loses
            // the race.
            string host = Unique("host"), guest = Unique("guest"), late = Unique("late");
            var s = Menu();
            SignUp(s, host);
            // The guest only signs up here; its join is sent straight to the server below.
            SignUp(s, guest);
            SignIn(s, host, "pw-" + host);
            string id = HostGame(s);

            s = Menu();
            SignUp(s, late);
            SignIn(s, late, "pw-" + late);
            // The late user selects the game while it is still open.
            s.Do("MultiplayerMenu.SetFilter(\"open\")");
            s.Do("click " + id);
            // Meanwhile the guest's client, elsewhere, joins the game: it is full now.
            var joined = MainMenu.client.Send(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, MultiplayerMenu.SERVER_IP + "join")
                { Content = new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { { "mapID", id }, { "username", guest }, { "nation", "nation test" } }) });
            // The server accepts the guest's join request, which fills the game's only free seat.
            Assert.True(joined.IsSuccessStatusCode);
            // Clears the message list so only the answer to the late join is looked at.
            _shown.Clear();
            s.Do("MultiplayerMenu.JoinOpenGame()");
            s.Do("wait 0.5");
            Assert.Equal("MainMenu", Scene);
            // A failed join must hide the loading panel and stay in the menu.
            Assert.False(MainMenu.instance.loading_Panel.activeSelf);
            // Some non-empty message must explain the failure.
            Assert.Contains(_shown, t => t.Length > 0);
        }
    }

    /// <summary>
    /// The realtime game through the Photon stand-in: a room, its players' properties, the start,
    /// RPCs sent from the game, handlers fed what their sender sent, and the room's chat. There is
    /// no other client in this process: what the game sends to the others is read as it is sent
    /// (PhotonView.Sent), and the other client's part is played by starting a game from the map it
    /// received and feeding its handlers those bytes.
    /// </summary>
    [Collection("Multiplayer")]
    public class MultiplayerRealtimeTests : IDisposable
    {
        /// <summary>
        /// Each RPC sent through PhotonView: method name, target, and arguments.
        /// </summary>
        readonly List<(string method, object target, object[] args)> _sent = new List<(string, object, object[])>();
        readonly Action<string, object, object[]> _onSent;
        /// <summary>
        /// Takes the console output, where the game's log lines end up, so Problems can scan them.
        /// </summary>
        readonly StringWriter _log = new StringWriter();
        /// <summary>
        /// The original console writer, put back by Dispose.
        /// </summary>
        readonly TextWriter _console = Console.Out;

        readonly List<string> _shown = new List<string>();
        readonly Action<UnityEngine.Object, string> _onShown;

        public MultiplayerRealtimeTests()
        {
            // Every send is recorded; Sent filters them later by method name.
            _onSent = (method, target, args) => _sent.Add((method, target, args));
            Photon.Pun.PhotonView.Sent += _onSent;
            _onShown = (o, text) => { if (o is UnityEngine.Component c && Engine.PathOf(c.gameObject).Contains("MessageBox")) _shown.Add(text); };
            Engine.TextShown += _onShown;
            // Redirected for the whole test and undone by Dispose.
            Console.SetOut(_log);
        }

        public void Dispose()
        {
            Photon.Pun.PhotonView.Sent -= _onSent;
            Engine.TextShown -= _onShown;
            Console.SetOut(_console);
        }

        static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        // The errors logged since the log was last cleared (a start clears it: other programs reading the shared
        // data files at that moment may make the start's loading log one).
        string[] Problems => _log.ToString().Split('\n').Where(l => l.StartsWith("[Exception]") || l.StartsWith("[Error]") || l.StartsWith("[Step error]")).ToArray();
        /// <summary>
        /// Clears the buffer in place, so the writer goes on appending to it.
        /// </summary>
        void ClearLog() => _log.GetStringBuilder().Clear();
        /// <summary>
        /// Each recorded RPC carries its data as a byte array in its first argument.
        /// </summary>
        byte[][] Sent(string method) => _sent.Where(x => x.method == method).Select(x => (byte[])x.args[0]).ToArray();

        /// <summary>Signed up and in (connected to Photon), the first shipped map chosen, a room created.</summary>
        static Steps Room(string user)
        {
            var s = MultiplayerTests.Menu();
            MultiplayerTests.SignUp(s, user);
            MultiplayerTests.SignIn(s, user, "pw-" + user);
            // After sign-in the client must be in the Photon lobby, the state a room can be
            // created from.
            Assert.Equal(Photon.Realtime.ClientState.JoinedLobby, Photon.Pun.PhotonNetwork.NetworkClientState);
            s.Do("MultiplayerMenu.SetFilter(\"host\")");
            s.Do("MultiplayerMenu.MapChoice(MainMenu.listOfAllMapsQuickGame[0].FullName)");
            // With no other client in the process, this client creates the room and becomes its
            // master.
            s.Do("MultiplayerMenu.CreateRoom()");
            s.Do("wait 0.5");
            return s;
        }

        /// <summary>In the room's player slot: ready, the first country (Player1), plays first.</summary>
        static void ReadyFirstCountryPlaysFirst(Steps s, string user)
        {
            // The room's rows are named after their users, so the slot is found by name.
            string slot = "MultiplayerMenu.parent.Find(\"" + user;
            s.Do(slot + "/Ready toggle\").GetComponentInChildren(UnityEngine.UI.Toggle).isOn = true");
            // Dropdown value 1 is the first country; the test checks it against COUNTRIES[0].
            s.Do(slot + "\").GetComponentInChildren(TMPro.TMP_Dropdown).value = 1");
            // This player plays first.
            s.Do(slot + "/Playing first toggle\").GetComponentInChildren(UnityEngine.UI.Toggle).isOn = true");
        }

        [Fact]
        public void RoomTakesThePlayersPropertiesAndTheStartSendsTheMapAndLoadsTheGame()
        {
            string user = MultiplayerTests.Unique("rt");
            var s = Room(user);
            // Clears what the start logged before the room checks.
            ClearLog();
            var room = Photon.Pun.PhotonNetwork.CurrentRoom;
            Assert.True(Photon.Pun.PhotonNetwork.InRoom);
            Assert.True(Photon.Pun.PhotonNetwork.IsMasterClient);
            Assert.Equal(user, room.CustomProperties[MultiplayerMenu.HOST]);
            Assert.StartsWith("Border Skirmish", (string)room.CustomProperties[MultiplayerMenu.MAPNAME]);
            // Two seats, as the first map has two players.
            Assert.Equal(2, room.MaxPlayers);
            // The room's rows: its player, then an empty seat for each other player of the map.
            var rows = s.Get<UnityEngine.Transform>("MultiplayerMenu.parent");
            // The user's own row, then an "AI" row for the empty seat.
            Assert.Equal(new[] { user, "AI" }, Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).name));

            ReadyFirstCountryPlaysFirst(s, user);
            var props = Photon.Pun.PhotonNetwork.LocalPlayer.CustomProperties;
            Assert.Equal(true, props[MultiplayerMenu.PLAYER_READY]);
            // The chosen country, the player name and the flags go into the local player's
            // properties.
            Assert.Equal(((string[])room.CustomProperties[MultiplayerMenu.COUNTRIES])[0], props[MultiplayerMenu.PLAYER_COUNTRY]);
            Assert.Equal("Player1", props[MultiplayerMenu.PLAYER_NAME]);
            Assert.Equal(true, props[MultiplayerMenu.PLAYER_PLAYING_FIRST]);
            // Alone in the room: its start button stays hidden (the host starts it here as its button would).
            Assert.False(s.Get<bool>("MultiplayerMenu.start_button.activeSelf"));

            // Called directly because the button stays hidden while alone in the room.
            s.Do("MultiplayerMenu.StartGame_Button()");
            // A longer wait, since the start sends the map and loads the game scene.
            s.Do("wait 3");
            // The map goes out in parts, each by RPC_SendAll.
            var parts = _sent.Where(x => x.method == "RPC_SendAll").ToList();
            Assert.NotEmpty(parts);
            // Every part goes to the other players, not back to the sender.
            Assert.All(parts, p => Assert.Equal(Photon.Pun.RpcTarget.Others, p.target));
            Assert.Equal("Game", Scene);
            Assert.True(Photon.Pun.PhotonNetwork.InRoom);
            Assert.Equal(user, Turns.currPlayer.Nickname);
            Assert.Same(Turns.currPlayer, Turns.humanPlayer);
            // The seat nobody took is played by the computer.
            Assert.True(GameData.GetInstance().listOfPlayers[1].IsComputer);
            Assert.Empty(Problems);
        }

        [Fact]
        public void JoiningARoomThatWasLeftShowsWhyAndStaysInTheMenu()
        {
            string user = MultiplayerTests.Unique("rt");
            var s = Room(user);
            string name = Photon.Pun.PhotonNetwork.CurrentRoom.Name;
            // Leaving goes back to the lobby.
            s.Do("MultiplayerMenu.LeaveRoom()");
            s.Do("wait 0.5");
            Assert.False(Photon.Pun.PhotonNetwork.InRoom);
            Assert.Equal(Photon.Realtime.ClientState.JoinedLobby, Photon.Pun.PhotonNetwork.NetworkClientState);
            _shown.Clear();
            // Joining the room just left must fail with exactly one message and no scene change.
            s.Do("MultiplayerMenu.JoinRoom(\"" + name + "\")");
            s.Do("wait 0.5");
            Assert.Single(_shown);
            Assert.False(Photon.Pun.PhotonNetwork.InRoom);
            Assert.Equal("MainMenu", Scene);
        }

        /// <summary>
        /// The tile's game object at (x, y) of whichever map is loaded now.
        /// </summary>
        static TileGO Tile(int x, int y) => GameData.GetInstance().map.TilesTable[x, y].tileGO;

        /// <summary>A room of a new user, the first country ready and playing first, the game started.</summary>
        static Steps StartedGame()
        {
            string user = MultiplayerTests.Unique("rt");
            var s = Room(user);
            ReadyFirstCountryPlaysFirst(s, user);
            s.Do("MultiplayerMenu.StartGame_Button()");
            s.Do("wait 3");
            // Begins the first turn so units can move.
            s.Do("MapGO.instance.StartScenario()");
            return s;
        }

        [Fact]
        public void MoveBuyAndEndTurnAreSentToTheOthersAndTheirHandlersApplyThem()
        {
            var s = StartedGame();
            // Keeps the map parts from the start and clears only the log.
            ClearLog();
            var map = Sent("RPC_SendAll");
            var me = Turns.currPlayer;

            // A move: the tank of (4,4) to (5,4).
            var tank = Tile(4, 4).groundUnitGO.unit;
            // Selects the unit at (4,4) and moves it to (5,4), as clicks would.
            s.Do("GameData.GetInstance().map.TilesTable[4,4].tileGO.groundUnitGO.SelectUnit(true)");
            s.Do("MapGO.clickedTile = GameData.GetInstance().map.TilesTable[5,4].tileGO");
            s.Do("MapGO.selectedUnitGO.MoveUnitToTile()");
            s.Do("wait 1");
            Assert.Same(tank, Tile(5, 4).groundUnitGO.unit);
            // A move sends exactly one RPC_MoveUnit; the last RPC_SyncUnit has the unit's state
            // after the move.
            var move = Sent("RPC_MoveUnit").Single();
            var moved = Sent("RPC_SyncUnit").Last();
            // Fuel after the move, compared later with what the other side gets.
            int fuel = tank.CurrAutonomy;
            Assert.True(tank.HasMoved);

            // A purchase in the store.
            s.Do("UIManager.instance.OpenStorePanel()");
            s.Do("wait 0.5");
            // Adds a light infantry straight to the basket, then buys the basket.
            StoreGO.instance.AddToBasket(StoreGO.instance.GetComponentsInChildren<UnitStoreSlotGO>().First(x => x.unit.Name == "Light infantry").unit);
            s.Do("StoreGO.instance.BuyAll()");
            // The buy sends the player's new state as RPC_SyncPlayer.
            var bought = Sent("RPC_SyncPlayer").Last();
            int money = me.MoneyAmount, units = me.ListOfUnits.Count;

            // The end of the turn.
            s.Do("Turns.ButtonNextTurn()");
            // Answers the end-of-turn question only if it appears.
            if (StaticClass.activeConfirmationWindow != null) s.Do("click Confirmation window/yes_button");
            var endTurn = Sent("RPC_EndTurn").First();
            // Everything sent during the turn went to the others only.
            Assert.All(_sent, x => Assert.Equal(Photon.Pun.RpcTarget.Others, x.target));
            Assert.Empty(Problems);

            // The other client: in the room's menu, it receives the map, loads the game at its start,
            // then the handlers get what was sent.
            s.Do("scene MainMenu");
            // The other client starts in the multiplayer menu, where the map parts are received.
            s.Do("MainMenu.OpenMultiplayerPanel()");
            // The menu component whose handler gets the recorded map parts.
            var menu = s.Get<MultiplayerMenu>("MultiplayerMenu");
            // Parts are fed in the order they were sent.
            foreach (var part in map) menu.RPC_SendAll(part);
            // Loads the game scene from the map just received.
            s.Do("Photon.Pun.PhotonNetwork.LoadLevel(1)");
            s.Do("wait 1");
            s.Do("MapGO.instance.StartScenario()");
            // Clears the log so the handlers' errors stand alone.
            ClearLog();
            var other = GameData.GetInstance();
            // The same tank, found by id in the new game data, still on (4,4).
            var theirTank = other.listOfPlayers[0].ListOfUnits.Single(u => u.ID == tank.ID);
            Assert.Same(theirTank, Tile(4, 4).groundUnitGO.unit);
            // Before the buy is applied, the money must still differ.
            Assert.NotEqual(money, other.listOfPlayers[0].MoneyAmount);

            // Move first, then the unit state, in the order they were sent.
            Turns.instance.RPC_MoveUnit(move);
            // The sync carries the fuel and the has-moved flag, which are checked below.
            Turns.instance.RPC_SyncUnit(moved);
            s.Do("wait 1");
            Assert.Same(theirTank, Tile(5, 4).groundUnitGO.unit);
            Assert.Null(Tile(4, 4).groundUnitGO);
            Assert.Equal(fuel, theirTank.CurrAutonomy);
            Assert.True(theirTank.HasMoved);

            // The player sync brings the money to the sender's amount after the buy.
            Turns.instance.RPC_SyncPlayer(bought);
            Assert.Equal(money, other.listOfPlayers[0].MoneyAmount);

            Assert.Equal("Player1", Turns.currPlayer.Name);
            // Applying the end of turn passes the turn from Player1 to Player2.
            Turns.instance.RPC_EndTurn(endTurn);
            s.Do("wait 1");
            Assert.Equal("Player2", Turns.currPlayer.Name);
            Assert.Empty(Problems);
            // No message box may report an error in handling an RPC.
            Assert.DoesNotContain(_shown, t => t.StartsWith(LocalizationManager.Translate("error-RPC processing")));
        }

        [Fact]
        public void APlayerEnteringTheRoomDuringTheGameGetsTheHostsMap()
        {
            // The host's game is already running.
            var s = StartedGame();
            var hostMap = GameData.GetInstance().map;

            // A player enters the room (the one client there is here stands for him): the host sends him its map.
            s.Do("Turns.instance.OnPlayerEnteredRoom(Photon.Pun.PhotonNetwork.LocalPlayer)");
            // The host sends the joining player its map in exactly one RPC_SyncMap.
            var map = Sent("RPC_SyncMap").Single();
            // Clears the log, so only the handler's errors count.
            ClearLog();

            // His client: its handler gets those bytes and loads the game from them.
            Turns.instance.RPC_SyncMap(map);
            // The handler loads the game again from the received bytes.
            s.Do("wait 1");
            Assert.Equal("Game", Scene);
            // A new map object, but the same game id.
            Assert.NotSame(hostMap, GameData.GetInstance().map);
            Assert.Equal(hostMap.ID, GameData.GetInstance().map.ID);
            // Every tile of the map, active or not, has its object: SizeX × SizeY tile objects.
            Assert.Equal(hostMap.SizeX * hostMap.SizeY, MapGO.instance.GetComponentsInChildren<TileGO>(true).Length);
            Assert.Empty(Problems);
        }

        /// <summary>
        /// The texts of the chat's message rows, in order.
        /// </summary>
        static string[] ChatTexts(Steps s) =>
            s.Get<UnityEngine.Transform>("MultiplayerChat.messages_parent").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).ToArray();

        [Fact]
        public void ChatMessageComesBackToItsChannelInTheLobbyAndInTheRoom()
        {
            string user = MultiplayerTests.Unique("rt");
            var s = MultiplayerTests.Menu();
            MultiplayerTests.SignUp(s, user);
            MultiplayerTests.SignIn(s, user, "pw-" + user);
            // The start and the sign-in are done; only the chat's errors count.
            ClearLog();
            s.Do("MultiplayerChat.message_inputfield = \"hello lobby\"");
            s.Do("MultiplayerChat.SendMessage_button()");
            s.Do("wait 0.5");
            // A message sent from the lobby comes back and is shown.
            Assert.Contains(ChatTexts(s), t => t.EndsWith("hello lobby"));
            // The input field is emptied after sending.
            Assert.Equal("", s.Get<string>("MultiplayerChat.message_inputfield.text"));

            s.Do("MultiplayerMenu.SetFilter(\"host\")");
            s.Do("MultiplayerMenu.MapChoice(MainMenu.listOfAllMapsQuickGame[0].FullName)");
            s.Do("MultiplayerMenu.CreateRoom()");
            s.Do("wait 0.5");
            // In a room the chat is subscribed to the room's channel alone; the lobby channel is
            // left.
            var channels = MultiplayerChat.instance.chatClient.PublicChannels.Keys;
            Assert.Equal(new[] { Photon.Pun.PhotonNetwork.CurrentRoom.Name }, channels);
            s.Do("MultiplayerChat.message_inputfield = \"hello room\"");
            s.Do("MultiplayerChat.SendMessage_button()");
            s.Do("wait 0.5");
            Assert.Contains(ChatTexts(s), t => t.EndsWith("hello room"));
            // Neither message may log an error.
            Assert.Empty(Problems);
        }
    }
}

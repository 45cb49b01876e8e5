/*
 * Tests of the Login scene run through World, which starts the server on a loopback port and a
 * host on the scene for each test. Each test types into fields, clicks, then checks text, screens,
 * scenes or stored prefs, running frames until the server's answer arrives. The cases are local
 * validation, a refused password, a version mismatch and a good login.
 */
using UnityEngine;

namespace Game.Tests
{
    public class LoginTests
    {
        [Fact]
        public void ShortMobileOrEmptyPasswordIsRefusedOnTheSpot()
        {
            using var world = new World();
            // Four digits with a non-empty password, so only the mobile length rule can produce
            // the message.
            world.Do("type Login.mobile 1234", "type Login.password x", "click Login.LoginHand");
            Assert.Equal("Mobile must be at least 5 characters.", world.Text("Login.errorText"));

            // Five digits meet the length rule, and the password line carries no text, so the
            // field is empty.
            world.Do("type Login.mobile 12345", "type Login.password", "click Login.LoginHand");
            Assert.Equal("Password cannot be empty.", world.Text("Login.errorText"));
            // Neither refusal reached the network, since the request line was never printed.
            Assert.False(world.Printed("Sending login request"));
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage()
        {
            using var world = new World();
            world.Do("type Login.mobile " + World.Mobile, "type Login.password nope", "click Login.LoginHand");
            // The answer comes over HTTP across frames; RunUntil gives up after ten seconds and
            // returns false.
            Assert.True(world.RunUntil(() => world.Text("Login.errorText") == "Wrong mobile number or password"));
            Assert.Equal("Login", Engine.SceneName);
            // World clears PlayerPrefs at the start, so any token here would have come from this
            // refused login.
            Assert.False(PlayerPrefs.HasKey("user_token"));
        }

        [Fact]
        public void OldVersionShowsTheDownloadScreen()
        {
            // Starting the server with "a5" rather than World's default "a4" is what makes the
            // login lead to the download screen.
            using var world = new World(version: "a5");
            Assert.False(world.Shown("Login.DownloadScreen"));
            world.Do("type Login.mobile " + World.Mobile, "type Login.password " + World.Password, "click Login.LoginHand");
            Assert.True(world.RunUntil(() => world.Shown("Login.DownloadScreen")));

            world.Do("click Login.downloadapp");
            // The opened address is the server URL joined with the Login component's downloadapk
            // field, seen in the printed output.
            Assert.True(world.Printed("Application.OpenURL " + world.Url + Object.FindObjectOfType<Login>().downloadapk));
        }

        [Fact]
        public void GoodLoginStoresThePrefsAndLoadsTheLobby()
        {
            using var world = new World();
            world.LogIn();
            Assert.Equal(101, PlayerPrefs.GetInt("user_id"));
            Assert.Equal("Ravi", PlayerPrefs.GetString("user_name"));
            Assert.Equal(1000f, PlayerPrefs.GetFloat("user_wallet"));
            Assert.NotEqual("", PlayerPrefs.GetString("user_token"));
            // Prefs are also written to PlayerPrefs.json under the persistent data path, which
            // World points at a per-process temp folder.
            Assert.Contains("\"user_token\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        }
    }
}

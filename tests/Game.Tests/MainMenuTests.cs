using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests : EngineTest
    {
        static void StartProgram()
        {
            Host.Scenes.Register();
            SceneManager.LoadScene("mainMenu");
            Engine.Run(0.5f);
        }

        [Fact]
        public void FirstLaunchShowsWelcomeThenStartPage()
        {
            StartProgram();
            Assert.NotNull(GameObject.Find("/MainMenu/WelcomeMenu"));
            Assert.Null(GameObject.Find("/MainMenu/StartInMenu"));
            Assert.True(SceneManager.GetSceneByName("eventSystem").isLoaded);
            Assert.NotNull(GameObject.Find("/MusicManager"));

            Engine.Reset();
            StartProgram();
            Assert.NotNull(GameObject.Find("/MainMenu/StartInMenu"));
            Assert.Null(GameObject.Find("/MainMenu/WelcomeMenu"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ContinueIsGreyedWhileNoSaveExists()
        {
            StartProgram();
            Engine.Reset();
            StartProgram();
            Assert.False(GameObject.Find("/MainMenu/StartInMenu/Continue").GetComponent<Button>().interactable);

            File.WriteAllText(Path.Combine(DataPath, "save.json"), "{}");
            Engine.Reset();
            StartProgram();
            Assert.True(GameObject.Find("/MainMenu/StartInMenu/Continue").GetComponent<Button>().interactable);
        }
    }
}

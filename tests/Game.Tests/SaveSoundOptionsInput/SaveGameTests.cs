/*
 * Tests that the save system writes tracked game state to a JSON file and restores it on Continue.
 * The constructor builds a chapter in which the "SaveNow" event auto-saves with "Resume" as its
 * load event, and "Resume" sets the "resumed" flag. Each test saves through that event or through
 * SaveGameManager.SaveGame, waits for the write, and reads SaveFile back with SavedJson. Restore
 * tests call Engine.Reset and SaveGameManager.ClearSave before Continue, so the restored values
 * can only come from the file on disk.
 */
using System.IO;
using Director;
using Director.Manuscript.Actions;
using Newtonsoft.Json.Linq;
using SaveGame;
using UnityEngine;
using Xunit;

namespace Game.Tests.SaveSoundOptionsInput
{
    public class SaveGameTests : GameWorldTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts with a freshly built
        /// chapter.
        /// </summary>
        public SaveGameTests()
        {
            // The chapter: an event that auto-saves (to resume with "Resume"), and the "Resume" event setting a flag.
            Node<AutoSaveNode>(OnEvent("SaveNow")).EventToRun = "Resume";
            Node<SetFlagsNode>(OnEvent("Resume")).SetFlagNodes.Add(new SetFlagInfo { Flag = "resumed" });
        }

        /// <summary>
        /// Parses the file on every call, so a test sees what the last finished save wrote and not
        /// an earlier read.
        /// </summary>
        JObject SavedJson() => JObject.Parse(File.ReadAllText(SaveFile));

        [Fact]
        public void AutoSaveNodeWritesEveryTrackedStateToSaveJson()
        {
            NewGame();
            Find("/Crate").position = new Vector3(2, 3, 4);
            // The auto-save records "Resume" as the event to run on load; the check on the
            // "resumed" flag below shows that saving does not run it.
            Manuscriptor.RunEvent("SaveNow");
            // The write does not finish inside the call, as the dropped second request in the next
            // test shows, so the file is read only after waiting.
            WaitForSave();

            var json = SavedJson();
            // The path is object key, then a bucket per value type, then a key per saveable
            // component; the crate's position (2, 3, 4) shows up as x = 2 and z = 4 here.
            Assert.Equal(2f, (float)json["crate"]["_vector3s"]["SaveableLocalTransform_LocalPosition"]["x"]);
            Assert.Equal(4f, (float)json["crate"]["_vector3s"]["SaveableLocalTransform_LocalPosition"]["z"]);
            Assert.Equal("Chapter1/Start", (string)json["SaveInfo"]["_strings"]["Chapter"]);
            // "Scenes" holds a list of scene names, each ending in ';', so the test checks only
            // that it contains "garden;".
            Assert.Contains("garden;", (string)json["SaveInfo"]["_strings"]["Scenes"]);
            Assert.Equal("Resume", (string)json["Director"]["_strings"]["Manuscriptor_EventToRunOnLoad"]);
            // The lantern is stored with the prefab name to re-create on load, under the
            // "_persitantPrefab" key as spelled.
            Assert.Equal("Lantern", (string)json["lantern"]["_persitantPrefab"]);
            // No "tmpSave.json" may be left in DataPath once the save is done.
            Assert.False(File.Exists(Path.Combine(DataPath, "tmpSave.json")));
            Assert.True(Find("/SaveIcon").GetComponent<Animation>().isPlaying);
            Assert.False(Manuscriptor.GetFlag("resumed"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASaveAskedForWhileOneRunsIsDropped()
        {
            NewGame();
            var crate = Find("/Crate");
            crate.position = new Vector3(2, 0, 0);
            SaveGameManager.SaveGame();
            crate.position = new Vector3(3, 0, 0);
            SaveGameManager.SaveGame();
            WaitForSave();
            Assert.Equal(2f, (float)SavedJson()["crate"]["_vector3s"]["SaveableLocalTransform_LocalPosition"]["x"]);

            // Once the earlier save has finished, a new request is accepted and writes x = 3.
            SaveGameManager.SaveGame();
            WaitForSave();
            Assert.Equal(3f, (float)SavedJson()["crate"]["_vector3s"]["SaveableLocalTransform_LocalPosition"]["x"]);
        }

        [Fact]
        public void ContinueRestoresTheSaveAndRunsItsLoadEventOnce()
        {
            NewGame();
            Find("/Crate").position = new Vector3(2, 3, 4);
            Find("/SaveGameManager/Lantern").position = new Vector3(7, 0, 7);
            Manuscriptor.SetFlag("gateOpen", true);
            Manuscriptor.RunEvent("SaveNow");
            WaitForSave();

            Engine.Reset();
            // Clearing the in-memory save after the reset makes Continue read the file.
            SaveGameManager.ClearSave();
            Continue();

            Assert.Equal(new Vector3(2, 3, 4), Find("/Crate").position);
            var lanterns = Object.FindObjectsOfType<PersitantGameObject>();
            // Exactly one lantern must exist after loading: it is re-created from its prefab under
            // SaveGameManager at its saved position, with no duplicate alongside it.
            Assert.Single(lanterns);
            Assert.Equal(Find("/SaveGameManager"), lanterns[0].transform.parent);
            Assert.Equal(new Vector3(7, 0, 7), lanterns[0].transform.position);
            Assert.True(Manuscriptor.GetFlag("gateOpen"));
            // The saved load event "Resume" ran during Continue and set this flag.
            Assert.True(Manuscriptor.GetFlag("resumed"));

            // Clearing the flag and running on for half a second checks that the load event runs
            // once and does not repeat.
            Manuscriptor.SetFlag("resumed", false);
            Run(0.5f);
            Assert.False(Manuscriptor.GetFlag("resumed"));
            Assert.Empty(Engine.Exceptions);
        }
    
        [Fact]
        public void NewGameStartsFromAClearedSave()
        {
            NewGame();
            Find("/Crate").position = new Vector3(2, 3, 4);
            Manuscriptor.SetFlag("gateOpen", true);
            Manuscriptor.RunEvent("SaveNow");
            WaitForSave();

            Engine.Reset();
            // NewGame puts the crate back at its scene position (1, 0, 1) and clears flags, but it
            // leaves the save file on disk.
            NewGame();
            Assert.Equal(new Vector3(1, 0, 1), Find("/Crate").position);
            Assert.False(Manuscriptor.GetFlag("gateOpen"));
            Assert.True(SaveGameManager.SaveFileExist);
        }

        [Theory]
        [InlineData(GameLoader.Chapter.LowerGarden, "01LowerGarden")]
        [InlineData(GameLoader.Chapter.Well, "10Well")]
        [InlineData(GameLoader.Chapter.Dream, "11Dream")]
        public void ChapterSelectLoadsTheChaptersShippedSave(GameLoader.Chapter chapter, string resource)
        {
            // A chapter's shipped save is a text asset at "Chapters/" plus the resource name. The
            // JSON uses single quotes, which Newtonsoft's JObject parser accepts.
            Resources.Register("Chapters/" + resource, new TextAsset(
                "{'crate':{'_vector3s':{'SaveableLocalTransform_LocalPosition':{'x':9,'y':0,'z':9}}},'SaveInfo':{'_strings':{'Chapter':'Chapter1/Start','Scenes':'garden;'}}}"));
            Continue(chapter);
            Assert.Equal(new Vector3(9, 0, 9), Find("/Crate").position);
            // A saved chapter of "Chapter1/Start" yields the chapter name "Chapter1".
            Assert.Equal("Chapter1", Manuscriptor.CurrentChapterName);
        }

        [Fact]
        public void SaveableHelpersRestoreAnimationAnimatorTransformAndParticles()
        {
            NewGame();
            Find("/Door").GetComponent<Animation>().Play("Open");
            Find("/Gate").GetComponent<Animator>().Play("Closing");
            Find("/Fire").GetComponent<ParticleSystem>().Play();
            Find("/Crate").localRotation = Quaternion.Euler(0, 90, 0);
            Find("/Crate").localScale = new Vector3(2, 2, 2);
            // One second of play gives each animation a non-zero time to save, which is why the
            // ranges checked after loading start at 1.
            Run(1f);
            Manuscriptor.RunEvent("SaveNow");
            WaitForSave();

            Engine.Reset();
            SaveGameManager.ClearSave();
            Continue();
            var door = Find("/Door").GetComponent<Animation>()["Open"];
            Assert.True(door.enabled);
            Assert.InRange(door.time, 1f, 2.1f);
            var gate = Find("/Gate").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            Assert.True(gate.IsName("Closing"));
            Assert.InRange(gate.normalizedTime, 0.25f, 0.55f);
            // Every particle system under Fire, including children, must resume playing at its
            // saved time.
            foreach (var system in Find("/Fire").GetComponentsInChildren<ParticleSystem>())
            {
                Assert.True(system.isPlaying);
                Assert.InRange(system.time, 1f, 2.1f);
            }
            Assert.Equal(90f, Find("/Crate").localEulerAngles.y, 3);
            Assert.Equal(new Vector3(2, 2, 2), Find("/Crate").localScale);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void APersistentObjectStaysSingleWhileItsSceneStreamsInAndOut()
        {
            NewGame();
            // The garden scene is unloaded and reloaded twice. The persistent lantern must neither
            // multiply nor vanish from under SaveGameManager.
            for (int i = 0; i < 2; i++)
            {
                UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("garden");
                Run(0.1f);
                UnityEngine.SceneManagement.SceneManager.LoadScene("garden", UnityEngine.SceneManagement.LoadSceneMode.Additive);
                Run(0.1f);
            }
            Assert.Single(Object.FindObjectsOfType<PersitantGameObject>());
            Assert.NotNull(Find("/SaveGameManager/Lantern"));
        }
}
}

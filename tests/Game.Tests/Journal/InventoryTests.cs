// The inventory: items picked up in the world or given by the story, the inventory window, using the held item on
// the world, and the save.
using System.Linq;
using Characters.Player;
using Director;
using Director.Inventory;
using Director.Manuscript.Actions;
using Game.Tests.Characters;
using Host;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Windows
{
    /// <summary>
    /// The tests build a world with World, make items with Item and scene objects with Thing, and
    /// act through PlayerRig and Tap. Inventory, InventoryScreen and Crosshair are read directly.
    /// </summary>
    public class InventoryTests : WindowTest
    {
        [Fact]
        public void AnItemIsPickedUpWithItsSoundAndTextGivenAndTakenByTheStoryAndKeptByTheSave()
        {
            var key = Item("Key");
            var lantern = Item("Lantern");
            var chapter = Scenes.Chapter("One")
                .Connect(On("Give"), Node<AddItemNode>(n => n.Item = lantern))
                .Connect(On("Take"), Node<RemoveItemNode>(n => n.Item = key));
            World(chapter);
            // The pickup sits 1 ahead at 1.4 high, where AimAndInteract then aims.
            var pickup = Thing<PickupItem>("Key", new Vector3(0f, 1.4f, 1f));
            pickup.GetComponent<PickupItem>().Item = key;

            PlayerRig.AimAndInteract(pickup.transform.position);
            // Interacting picks up the key, hides the pickup, posts the UI/NewItem sound and shows
            // the new-item line.
            Assert.Equal(new[] { key }, Inventory.PickedUpItems);
            Assert.False(pickup.activeSelf);
            Assert.True(Posted("UI/NewItem"));
            Assert.Equal("New item [I]", TextOf(UiPart("ScreenText")));

            Manuscriptor.RunEvent("Give");
            // Give adds the lantern and Take removes the key; a frame passes before the list is
            // read.
            Manuscriptor.RunEvent("Take");
            Engine.Frame();
            Assert.Equal(new[] { lantern }, Inventory.PickedUpItems);

            // After saving and continuing with the same chapter, the items come back by name.
            SaveAndContinue(chapter);
            Assert.Equal(new[] { "Lantern" }, Inventory.PickedUpItems.Select(i => i.name));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheWindowListsTheItemsDescribesThePointedOneAndAClickedOneIsHeldAndUsedOnTheWorld()
        {
            World();
            var key = Item("Key");
            var shell = Item("Shell");
            // The shell is picked up before the key, and the buttons follow pickup order, so the
            // key's button is the second.
            Inventory.PickupItem(shell);
            Inventory.PickupItem(key);
            var gate = Thing<Game.ItemInteraction>("Gate", new Vector3(0f, 1.4f, 1f)).GetComponent<Game.ItemInteraction>();
            gate.ItemToUse = key;

            Tap("Inventory");
            var buttons = InventoryScreen.ItemParent.GetComponentsInChildren<Button>();
            Assert.Equal(2, buttons.Length);
            Assert.Same(key.InventorySprite, buttons[1].GetComponent<Image>().sprite);
            // Pointer enter shows the item's description, and pointer exit clears it again.
            ExecuteEvents.Execute(buttons[1].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Assert.Equal("A rusty key", InventoryScreen.DescriptionText.text);
            ExecuteEvents.Execute(buttons[1].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            Assert.Equal("", InventoryScreen.DescriptionText.text);

            // The held item's icon follows the mouse, locked at the centre of the view, and the interaction ray goes through it.
            buttons[1].onClick.Invoke();
            Engine.Frame();
            Assert.Same(key, Crosshair.PickedUpItem);
            Assert.True(PlayerCamera.Instance.HasItem);
            Assert.False(Ui.InventoryWindow.gameObject.activeSelf);

            // Interacting with the gate while holding its ItemToUse disables the gate, takes the
            // key and empties the hand, while the shell stays.
            PlayerRig.AimAndInteract(gate.transform.position);
            Assert.False(gate.enabled);
            Assert.Equal(new[] { shell }, Inventory.PickedUpItems);
            Assert.Null(Crosshair.PickedUpItem);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BackDropsTheHeldItemAndAControllerSelectionDescribesTheItem()
        {
            World();
            Inventory.PickupItem(Item("Key"));
            var pad = Rewired.ReInput.ConnectJoystick("Pad");
            Tap("Inventory");
            var button = InventoryScreen.ItemParent.GetComponentInChildren<Button>();
            // Selecting the button with a controller shows the description as hovering does.
            EventSystem.current.SetSelectedGameObject(button.gameObject);
            Assert.Equal("A rusty key", InventoryScreen.DescriptionText.text);
            Rewired.ReInput.DisconnectJoystick(pad);

            button.onClick.Invoke();
            Engine.Frame();
            Assert.NotNull(Crosshair.PickedUpItem);
            // Back drops the held item, so the camera no longer holds it, but the item stays in
            // the inventory.
            Tap("Back");
            Assert.Null(Crosshair.PickedUpItem);
            Assert.False(PlayerCamera.Instance.HasItem);
            Assert.Single(Inventory.PickedUpItems);
        }

        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 1)]
        public void UsingAnItemTakesItUnlessItIsReusable(bool reusable, int left)
        {
            World();
            var key = Item("Key", reusable);
            Inventory.PickupItem(key);
            // UseItem takes the item away unless it is reusable: 0 left for a plain key, 1 for a
            // reusable one.
            Inventory.UseItem(key);
            Assert.Equal(left, Inventory.PickedUpItems.Count);
        }

        [Fact]
        public void ALoadSkipsNamesThatNoItemHasAndKeepsDuplicatesInOrder()
        {
            var key = Item("Key");
            World();
            var save = new SaveGame.SaveData();
            // Load splits the names on ';'. The two Key entries load as the same item twice in
            // order, and Gone, which no item has, is skipped.
            save.Put("Inventory_InventoryItems", "Key;Gone;Key;");
            Inventory.Load(save);
            Assert.Equal(new[] { key, key }, Inventory.PickedUpItems);
            // Loading a save without an inventory entry leaves the list as it was, still two
            // items.
            Inventory.Load(new SaveGame.SaveData());
            Assert.Equal(2, Inventory.PickedUpItems.Count);
        }
    }
}

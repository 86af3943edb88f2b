/*
 * Runs a brewing puzzle: the player drops held ingredients into the mortar, grinds them with the
 * pestle and drinks the result with the cup. UseItem sends each held item to AddIngredient,
 * MakePotion or HandlePotion, depending on shared state: the ingredient list, whether a brew is
 * waiting, and which kind of brew it is. MakePotion compares the ingredients with PoisonRecipe and
 * clears the list. Drinking the poison calls FinishPuzzle, which removes the puzzle items from the
 * inventory and switches off the pickups and colliders. Save and Load persist the same state, with
 * the ingredients stored as a semicolon-separated string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Characters.Player;
using Director;
using Director.Inventory;
using Fabric;
using SaveGame;
using Sound;
using UnityEngine;
using ItemData = Director.Inventory.ItemData;

namespace Game.RootCellar
{
    public class Mortar : MonoBehaviour, IInteractable, ISaveble
    {
        /// <summary>
        /// Kind of brew waiting in the mortar: Poison when the ground ingredients matched
        /// PoisonRecipe, Unknown for any other mix, None once it has been drunk. It is saved as its
        /// int value, so reordering these members changes what existing saves load as.
        /// </summary>
        private enum CreatedPotion
        {
            Poison,
            Unknown,
            None
        }

        /// <summary>
        /// Saved as int values inside the ingredient string, so reordering members changes how
        /// saved ingredient lists are read back.
        /// </summary>
        public enum MortarIngredients
        {
            Lavender,
            Nettle,
            Mushroom,
            RedBottle,
            BlueBottle,
            BlackBottle
        }

        /// <summary>
        /// Items that count as ingredients. IsAnIngredient and ConvertToEnum match a held item
        /// against these by equality.
        /// </summary>
        public ItemData LavenderItem;
        public ItemData NettleItem;
        public ItemData MushroomItem;
        public ItemData RedBottleItem;
        public ItemData BlueBottleItem;
        public ItemData BlackBottleItem;
        public ItemData PestleItem;
        public ItemData CupItem;
        public string InvestigateFullEvent;
        public string OnRightDrinkEvent;
        public string OnWrongDrinkEvent;
        public string NeedCupEvent;

        /// <summary>
        /// Shown while the mortar holds ingredients that have not been ground. BrewModel and the
        /// particles show while a brew waits to be drunk.
        /// </summary>
        public GameObject IngredientsModel;
        public GameObject BrewModel;
        /// <summary>
        /// Parents whose child pickups and colliders DisableCollidersWhenDone switches off once the
        /// puzzle is solved. The three bottle objects are handled one by one and skipped when null.
        /// </summary>
        public GameObject LavendelParent;
        public GameObject NettleParent;
        public GameObject RedBottle;
        public GameObject BlueBottle;
        public GameObject BlackBottle;
        public GameObject BrewParticle;
        public GameObject RightBrewParticle;
        /// <summary>
        /// Order does not matter, but repeats count: the mix must have exactly as many entries, and
        /// each recipe entry must find its own matching ingredient.
        /// </summary>
        public List<MortarIngredients> PoisonRecipe;

        public SoundEvent AddHerbSound;
        public SoundEvent AddLiquidSound;
        public SoundEvent PestleSound;
        public SoundEvent WrongPotionSound;
        public SoundEvent RightPotionSound;

        /// <summary>
        /// Ingredients added since the last grind, in the order they were added. It may hold
        /// repeats.
        /// </summary>
        private List<MortarIngredients> _currentIngredients = new List<MortarIngredients>();
        private bool _hasPotion;
        /// <summary>
        /// Set only by FinishPuzzle. It is saved so that Load can switch the pickups off again.
        /// </summary>
        private bool _hasFinished;
        private CreatedPotion _createdPotion;

        public bool HasIngredients
        {
            get { return _currentIngredients.Count > 0; }
        }

        void Start ()
        {
            // The mortar starts empty and unlit. Only AddIngredient and MakePotion turn the models
            // and particles on.
            IngredientsModel.SetActive(false);
            BrewModel.SetActive(false);
            BrewParticle.SetActive(false);
            RightBrewParticle.SetActive(false);
        }
        
        public bool CanInteract(ItemData item)
        {
            return item != null;
        }

        public bool CanInvestigate(ItemData item)
        {
            // Empty-handed investigation is only offered while a brew waits. UseItem answers it
            // with NeedCupEvent.
            return item == null && _hasPotion;
        }

        /// <summary>
        /// The checks run in order and the first one that fits wins. Ingredients are refused while
        /// a brew waits, so the cup must be used first. The pestle needs at least one ingredient,
        /// and the cup needs a brew. Any other held item returns false. Empty-handed use always
        /// returns true, and it only runs NeedCupEvent when the crosshair shows Investigate and a
        /// brew waits.
        /// </summary>
        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem != null)
            {                
                if (IsAnIngredient(pickedUpItem) && !_hasPotion)
                {
                    AddIngredient(pickedUpItem);
                    return true;
                }
                
                if (pickedUpItem == PestleItem && _currentIngredients.Count > 0)
                {
                    MakePotion();
                    return true;
                }

                if (pickedUpItem == CupItem && _hasPotion)
                {
                    HandlePotion();
                    return true;
                }

                return false;
            }

            else
            {
                if (icon == PlayerCrosshair.CrosshairType.Investigate && _hasPotion)
                {
                    Manuscriptor.RunEvent(NeedCupEvent);
                }
            }

            return true;
        }

        private void HandlePotion()
        {
            // Only the poison finishes the puzzle. An Unknown brew runs the wrong-drink event and
            // sound, and None does neither.
            if (_createdPotion == CreatedPotion.Poison)
            {
                FinishPuzzle();
            }
            else if (_createdPotion == CreatedPotion.Unknown)
            {
                Manuscriptor.RunEvent(OnWrongDrinkEvent);
                AudioManager.QueueEvent(WrongPotionSound, EventAction.PlaySound, gameObject, null);
            }
            // Whatever was drunk, the brew state is reset and its visuals hidden, so a wrong brew
            // can be followed by a new attempt.
            _createdPotion = CreatedPotion.None;
            _hasPotion = false;
            BrewModel.SetActive(false);
            BrewParticle.SetActive(false);
            RightBrewParticle.SetActive(false);
        }

        private void FinishPuzzle()
        {
            _hasFinished = true;
            Manuscriptor.RunEvent(OnRightDrinkEvent);
            AudioManager.QueueEvent(RightPotionSound, EventAction.PlaySound, gameObject, null);
            // The inventory is looked up on the root object named Director. Every puzzle item,
            // including the pestle and the cup, is removed from it.
            Inventory inventory = GameObject.Find("/Director").GetComponent<Inventory>();
            inventory.RemoveItem(LavenderItem);
            inventory.RemoveItem(NettleItem);
            inventory.RemoveItem(MushroomItem);
            inventory.RemoveItem(RedBottleItem);
            inventory.RemoveItem(BlueBottleItem);
            inventory.RemoveItem(BlackBottleItem);
            inventory.RemoveItem(PestleItem);
            inventory.RemoveItem(CupItem);

            DisableCollidersWhenDone();
        }

        /// <summary>
        /// Switches off every PickupItem and Collider under the nettle and lavender parents, the
        /// pickup and collider on each bottle that is still referenced, and finally the mortar's
        /// own collider. It is called from FinishPuzzle, and again from Load when the saved puzzle
        /// was finished.
        /// </summary>
        private void DisableCollidersWhenDone()
        {
            // Disable children puzzle items
            foreach (PickupItem pickupItem in NettleParent.GetComponentsInChildren<PickupItem>().ToList())
                pickupItem.enabled = false;
            foreach (Collider col in NettleParent.GetComponentsInChildren<Collider>().ToList())
                col.enabled = false;
            foreach (PickupItem pickupItem in LavendelParent.GetComponentsInChildren<PickupItem>().ToList())
                pickupItem.enabled = false;
            foreach (Collider col in LavendelParent.GetComponentsInChildren<Collider>().ToList())
                col.enabled = false;

            if (RedBottle != null)
            {
                RedBottle.GetComponent<PickupItem>().enabled = false;
                RedBottle.GetComponent<Collider>().enabled = false;
            }
            if (BlueBottle != null)
            {
                BlueBottle.GetComponent<PickupItem>().enabled = false;
                BlueBottle.GetComponent<Collider>().enabled = false;
            }
            if (BlackBottle != null)
            {
                BlackBottle.GetComponent<PickupItem>().enabled = false;
                BlackBottle.GetComponent<Collider>().enabled = false;
            }

            // MortarCollider
            GetComponent<Collider>().enabled = false;
        }

        private void AddIngredient(ItemData pickedUpItem)
        {
            MortarIngredients ingredient = ConvertToEnum(pickedUpItem);
            _currentIngredients.Add(ingredient);

            // The ingredients model appears with the first ingredient and stays until MakePotion
            // hides it.
            if (_currentIngredients.Count == 1)
            {
                IngredientsModel.SetActive(true);
            }

            // Lavender, nettle and mushroom use the herb sound; the three bottles use the liquid
            // sound.
            switch (ingredient)
            {
                case MortarIngredients.Lavender:
                case MortarIngredients.Nettle:
                case MortarIngredients.Mushroom:
                    AudioManager.QueueEvent(AddHerbSound, EventAction.PlaySound, gameObject, null);
                    break;
                case MortarIngredients.RedBottle:
                case MortarIngredients.BlueBottle:
                case MortarIngredients.BlackBottle:
                    AudioManager.QueueEvent(AddLiquidSound, EventAction.PlaySound, gameObject, null);
                    break;
            }
        }
        
        /// <summary>
        /// Only reached after IsAnIngredient has passed, so any item not matched above is taken to
        /// be the black bottle.
        /// </summary>
        private MortarIngredients ConvertToEnum(ItemData item)
        {
            if (item == LavenderItem)
                return MortarIngredients.Lavender;

            if (item == NettleItem)
                return MortarIngredients.Nettle;

            if (item == MushroomItem)
                return MortarIngredients.Mushroom;

            if (item == RedBottleItem)
                return MortarIngredients.RedBottle;

            if (item == BlueBottleItem)
                return MortarIngredients.BlueBottle;

            return MortarIngredients.BlackBottle;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        private bool IsAnIngredient(ItemData item)
        {
            return item != null && (item == LavenderItem || item == NettleItem || item == MushroomItem || item == BlackBottleItem || item == BlueBottleItem || item == RedBottleItem);
        }

        private void MakePotion()
        {
            // Example: with PoisonRecipe [Nettle, Mushroom, BlackBottle], adding BlackBottle,
            // Nettle and Mushroom gives Poison. Adding only Nettle and Mushroom gives Unknown
            // because the counts differ.
            if (IsCurrentIngredientsIn(PoisonRecipe))
            {
                _createdPotion = CreatedPotion.Poison;
                RightBrewParticle.SetActive(true);
            }
            else
            {
                _createdPotion = CreatedPotion.Unknown;
            }


            // Grinding always produces a brew, good or bad. The ingredient list is cleared, so
            // HasIngredients turns false.
            IngredientsModel.SetActive(false);
            BrewModel.SetActive(true);
            BrewParticle.SetActive(true);
            _hasPotion = true;
            _currentIngredients.Clear();
            AudioManager.QueueEvent(PestleSound, EventAction.PlaySound, gameObject, null);
        }

        private bool IsCurrentIngredientsIn(List<MortarIngredients> recipe)
        {
            bool result = false;

            // A length mismatch fails at once. Otherwise each recipe entry removes one equal entry
            // from the ingredient list, and a missing entry ends the loop with false. Example:
            // recipe [Nettle, Nettle] against [Nettle, Lavender] removes one Nettle, then finds no
            // second one, so the result is false.
            if (recipe.Count == _currentIngredients.Count)
            {
                bool isIn = true;
                List<MortarIngredients> copy = _currentIngredients;

                foreach (MortarIngredients ingredient in recipe)
                {
                    if (copy.Contains(ingredient))
                    {
                        copy.Remove(ingredient);
                    }
                    else
                    {
                        isIn = false;
                        break;
                    }
                }

                result = isIn;
            }

            return result;
        }

        /// <summary>
        /// Writes each value's int followed by a semicolon, so [Lavender, Mushroom] becomes "0;2;".
        /// An empty sequence gives an empty string.
        /// </summary>
        public string MortarIngredientsArrayString(IEnumerable<MortarIngredients> data)
        {
            int count = data.Count();

            if (count == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(128);

            foreach (MortarIngredients e in data)
            {
                builder.Append((int)e + ";");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Splitting "0;2;" yields "0", "2" and an empty last piece. Pieces that don't parse as
        /// integers, such as that empty one, are skipped, which gives [Lavender, Mushroom]. An
        /// empty string gives an empty list.
        /// </summary>
        public List<MortarIngredients> StringToMortarIngredientsArray(string data)
        {
            var elemStrings = data.Split(';');
            var elems = new List<MortarIngredients>();

            for (var i = 0; i < elemStrings.Length; i++)
            {
                int result;

                if (int.TryParse(elemStrings[i], out result))
                {
                    elems.Add((MortarIngredients)result);
                }
            }
            return elems;
        }

        /// <summary>
        /// Stores the brew flag, the potion kind, the ingredient list and the finished flag under
        /// fixed keys, which Load reads back.
        /// </summary>
        public void Save(SaveData saveData)
        {
            saveData.Put("Mortar_HasPotion", _hasPotion);
            saveData.Put("Mortar_CreatePotion", (int)_createdPotion);
            saveData.Put("Mortar_CurrentIngredients", MortarIngredientsArrayString(_currentIngredients));
            saveData.Put("Mortar_HasFinished", _hasFinished);
        }

        /// <summary>
        /// Each read passes the current value as its default, so a missing key leaves that field as
        /// it is.
        /// </summary>
        public void Load(SaveData saveData)
        {
            _hasPotion = saveData.GetBool("Mortar_HasPotion", _hasPotion);
            _createdPotion = (CreatedPotion)saveData.GetInt("Mortar_CreatePotion", (int)_createdPotion);
            _currentIngredients = StringToMortarIngredientsArray(saveData.GetString("Mortar_CurrentIngredients", MortarIngredientsArrayString(_currentIngredients)));
            _hasFinished = saveData.GetBool("Mortar_HasFinished", _hasFinished);

            // Only the pickups and colliders are switched off again here; the inventory removal
            // done in FinishPuzzle is not repeated.
            if (_hasFinished)
            {
                DisableCollidersWhenDone();
            }
        }
    }
}

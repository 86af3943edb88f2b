/*
 * Runs a sliding-piece puzzle on a grid of tiles, where the player moves a piece to neighbouring
 * tiles and must reach the tiles in CorrecTiles in order to open the box. First the piece item
 * must be placed and the grid switched on through SetGrid; only then does empty-handed use put the
 * player into the spirit box movement state. Each move goes through PutPieceOnTile, which locks
 * all tiles. MovePiece then slides the piece, checks progress and unlocks the neighbours of the
 * tile it reached. Finishing the sequence plays the finish sequence and activates SpiritTrap.
 */
using System.Linq;
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;
using Logger = Director.Logger;

namespace Game.House
{
    public class SpiritTrapBox : MonoBehaviour, IInteractable, ISaveble
    {
        /// <summary>
        /// IsDone is set once the finish sequence has run; it stops interaction and skips the first
        /// piece placement in Start. Tiles read IsMoving and refuse clicks while the piece is
        /// travelling or the box is finishing.
        /// </summary>
        public bool IsDone { get; set; }
        public bool IsMoving { get; set; }

        public GameObject Piece;
        public GameObject SpiritTrap;
        public Transform PlayerTarget;
        public GameObject Tiles;
        public Transform LanternPosition;
        public SpiritTrapBoxTile StartTile;
        public int NumberInX;
        public int NumberInY;
        public float PieceSpeed;
        public float TimeBeforeReset = 2.0f;
        public float TimeBeforeFinish = 2.0f;
        public ItemData PieceItem;
        public string InvestigateEmptyEvent;
        public string InvestigateGridEvent;
        public string InvestigatePieceEvent;
        public Animation OpenAnimation;
        public string OnOpenEvent;
        public string WrongTilesEvent;
        public SoundEvent WrongTileSound;
        public SoundEvent MovingPieceSound;
        public SoundEvent OpenSound;
        public SoundEvent FinishSound;
        public SoundEvent ResetPieceSound;
        public SoundEvent PlaceLensSound;

        /// <summary>
        /// Ordered tiles the piece must reach one after another. _correctTilesIndex points to the
        /// next expected tile, and the list must hold at least one tile.
        /// </summary>
        public System.Collections.Generic.List<SpiritTrapBoxTile> CorrecTiles;

        private bool _hasPiece;
        private bool _hasGrid;

        /// <summary>
        /// Set by ResetPuzzle so that the next arrival of the piece pauses and plays the reset
        /// sound.
        /// </summary>
        private bool _hasResetted;

        private Collider _collider;
        private System.Collections.Generic.List<SpiritTrapBoxTile> _tiles;
        private int _correctTilesIndex;

        private void Start()
        {
            _collider = GetComponent<Collider>();
            // Child tiles are taken in hierarchy order and treated as row-major, so there must be
            // at least NumberInX times NumberInY of them.
            _tiles = Tiles.GetComponentsInChildren<SpiritTrapBoxTile>().ToList();
            for (var i = 0; i < NumberInY; i++)
            {
                for (var j = 0; j < NumberInX; j++)
                {
                    var currentTile = _tiles[GetIndex(j, i)];
                    currentTile.IndexX = j;
                    currentTile.IndexY = i;
                }
            }

            if (!IsDone)
            {
                // The first move to StartTile also runs the progress check, so if StartTile is the
                // first entry of CorrecTiles the index already advances to 1.
                PutPieceOnTile(StartTile);
            }

            foreach (var tile in _tiles)
            {
                // Tiles are shown only when the grid flag is set.
                tile.gameObject.SetActive(_hasGrid);
            }
        }

        private int GetIndex(int indexX, int indexY)
        {
            // The grid is row-major, so with NumberInX 4 the tile at (1, 2) is at index 2 * 4 + 1
            // = 9.
            var index = indexY * NumberInX + indexX;
            return index;
        }

        private bool IndexExists(int indexX, int indexY)
        {
            if (indexX >= NumberInX || indexX < 0) return false;
            if (indexY >= NumberInY || indexY < 0) return false;
            return true;
        }

        private void PutPieceOnTile(SpiritTrapBoxTile tile)
        {
            IsMoving = true;

            // All tiles are locked first, and MovePiece later unlocks only the neighbours of the
            // destination, so the old neighbours do not stay clickable.
            foreach (var item in _tiles)
            {
                item.IsClickable = false;
            }

            StartCoroutine(MovePiece(tile));
        }

        /// <summary>
        /// Sets piece back onto start tile
        /// </summary>
        private void ResetPuzzle()
        {
            _hasResetted = true;
            PutPieceOnTile(StartTile);
        }

        private void CompletePuzzle()
        {
            Debug.Log("Spirit box puzzle complete!");
            IsMoving = true;
            StartCoroutine(WaitForFinish());
        }

        /// <summary>
        /// Unlocks up to four grid neighbours of the tile and gives each an arrow symbol.
        /// IndexExists keeps edge tiles from indexing outside the grid.
        /// </summary>
        private void UpdateAdjacentTiles(SpiritTrapBoxTile tile)
        {
            if (IndexExists(tile.IndexX + 1, tile.IndexY))
            {
                _tiles[GetIndex(tile.IndexX + 1, tile.IndexY)].IsClickable = true;
                _tiles[GetIndex(tile.IndexX + 1, tile.IndexY)].InteractSymbol = PlayerCrosshair.InteractSymbol.LeftArrow;
            }
            if (IndexExists(tile.IndexX - 1, tile.IndexY))
            {
                _tiles[GetIndex(tile.IndexX - 1, tile.IndexY)].IsClickable = true;
                _tiles[GetIndex(tile.IndexX - 1, tile.IndexY)].InteractSymbol = PlayerCrosshair.InteractSymbol.RightArrow;
            }
            if (IndexExists(tile.IndexX, tile.IndexY + 1))
            {
                _tiles[GetIndex(tile.IndexX, tile.IndexY + 1)].IsClickable = true;
                _tiles[GetIndex(tile.IndexX, tile.IndexY + 1)].InteractSymbol = PlayerCrosshair.InteractSymbol.UpArrow;
            }
            if (IndexExists(tile.IndexX, tile.IndexY - 1))
            {
                _tiles[GetIndex(tile.IndexX, tile.IndexY - 1)].IsClickable = true;
                _tiles[GetIndex(tile.IndexX, tile.IndexY - 1)].InteractSymbol = PlayerCrosshair.InteractSymbol.DownArrow;
            }
        }

        private System.Collections.IEnumerator MovePiece(SpiritTrapBoxTile tile)
        {
            AudioManager.QueueEvent(MovingPieceSound, gameObject: Piece);
            // The piece slides at PieceSpeed units per second until it is within 0.001 units of
            // the tile.
            while (Vector3.Distance(tile.transform.position, Piece.transform.position) > 0.001f)
            {
                Piece.transform.position = Vector3.MoveTowards(Piece.transform.position, tile.transform.position, Time.deltaTime * PieceSpeed);
                yield return null;
            }
            AudioManager.QueueEvent(MovingPieceSound, Fabric.EventAction.StopSound, Piece);
            if (_hasResetted)
            {
                yield return new WaitForSeconds(0.3f); // Small wait time before returning of piece
                _hasResetted = false;
                AudioManager.QueueEvent(ResetPieceSound, gameObject: Piece);
            }

            // A matching tile advances progress. The last match completes the puzzle and leaves
            // every tile locked.
            if (tile == CorrecTiles[_correctTilesIndex])
            {
                _correctTilesIndex++;
                if (_correctTilesIndex >= CorrecTiles.Count)
                {
                    CompletePuzzle();
                }
                else
                {
                    UpdateAdjacentTiles(tile);
                }
                IsMoving = false;
            }
            else
            {
                // Any wrong tile restarts the sequence from the first entry. The piece stays where
                // it is and its neighbours are unlocked.
                _correctTilesIndex = 0;
                UpdateAdjacentTiles(tile);
                IsMoving = false;
            }
        }

        private System.Collections.IEnumerator WaitForReset()
        {
            Manuscriptor.RunEvent(WrongTilesEvent);
            AudioManager.QueueEvent(WrongTileSound, gameObject: gameObject);
            yield return new WaitForSeconds(TimeBeforeReset);
            ResetPuzzle();
            IsMoving = false;
        }

        private System.Collections.IEnumerator WaitForFinish()
        {
            AudioManager.QueueEvent(FinishSound, gameObject: gameObject);
            // The box opens and is marked done only after TimeBeforeFinish seconds.
            yield return new WaitForSeconds(TimeBeforeFinish);
            IsDone = true;
            IsMoving = false;
            OpenAnimation.Play();
            AudioManager.QueueEvent(OpenSound, gameObject: gameObject);
            if (OnOpenEvent.Length > 0)
            {
                Manuscriptor.RunEvent(OnOpenEvent);
            }

            yield return new WaitForSeconds(0.3f);    //Wait a bit before activating trap, dirty
            SpiritTrap.SetActive(true);
        }

        public bool CanInteract(ItemData item)
        {
            // Allowed when the box is not done and either the hands are empty with both piece and
            // grid in place, to enter the puzzle, or any item is held while the piece is still
            // missing.
            return (!IsDone && ((item == null && _hasPiece && _hasGrid) || (item != null && !_hasPiece)));
        }

        public bool CanInvestigate(ItemData item)
        {
            // Investigating gives a hint only while the grid or the piece is still missing.
            return (!IsDone && item == null && (!_hasGrid || !_hasPiece));
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem == null && _hasPiece && _hasGrid)
            {
                PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.SpiritBox, this);
            }

            if (pickedUpItem != null)
            {
                if (!_hasPiece && pickedUpItem == PieceItem)
                {
                    Piece.SetActive(true);
                    _hasPiece = true;
                    return true;
                }

                // Any other held item, or any item once the piece is placed, is refused.
                return false;
            }
            else
            {
                // When both piece and grid are present, no investigate event runs.
                if (icon == PlayerCrosshair.CrosshairType.Investigate)
                {
                    if (_hasPiece && !_hasGrid)
                    {
                        Manuscriptor.RunEvent(InvestigatePieceEvent);
                    }
                    else if (!_hasPiece && _hasGrid)
                    {
                        Manuscriptor.RunEvent(InvestigateGridEvent);
                    }
                    else if (!_hasPiece && !_hasGrid)
                    {
                        Manuscriptor.RunEvent(InvestigateEmptyEvent);
                    }
                }
            }
            // Empty-handed use always reports true, even when nothing happened.
            return true;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        public void OnPuzzleExit()
        {
            _collider.enabled = true;
        }

        /// <summary>
        /// The box's own collider is turned off while the puzzle view is active and turned back on
        /// when the view ends.
        /// </summary>
        public void OnPuzzleStart()
        {
            _collider.enabled = false;
        }

        public void ClickedOnTile(SpiritTrapBoxTile spiritTrapBoxTile)
        {
            PutPieceOnTile(spiritTrapBoxTile);
        }

        private void ResetPosition()
        {
            PutPieceOnTile(StartTile);
        }

        public void SetGrid(bool hasGrid)
        {
            // The tiles are touched only when the state changes.
            if (hasGrid != _hasGrid)
            {
                _hasGrid = hasGrid;
                foreach (var tile in _tiles)
                {
                    tile.gameObject.SetActive(_hasGrid);
                }
            }
        }

        public void Save(SaveData saveData)
        {
            // Only the done, piece and grid flags are stored; the piece position and the sequence
            // progress are not.
            saveData.Put("SpiritTrapBox_IsDone", IsDone);
            saveData.Put("SpiritTrapBox_HasPiece", _hasPiece);
            saveData.Put("SpiritTrapBox_HasGrid", _hasGrid);
        }

        public void Load(SaveData saveData)
        {
            IsDone = saveData.GetBool("SpiritTrapBox_IsDone", IsDone);
            _hasPiece = saveData.GetBool("SpiritTrapBox_HasPiece", _hasPiece);
            _hasGrid = saveData.GetBool("SpiritTrapBox_HasGrid", _hasGrid);
        }
    }
}

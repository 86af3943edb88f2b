/*
 * Gates the maze on four totems. Each totem reports its state here, and the seal keeps one
 * unlocked flag per totem and plays that totem's particle field while it is unlocked. Once all
 * four are unlocked together, it disables itself and every totem, starts the trail of the totem
 * that completed the set and marks the puzzle finished. OnEnable must run before any totem
 * reports, since it fills the totem and particle fields and hands each totem a reference back to
 * this seal. The public effect and sound methods drive the break-open sequence. Only the finished
 * flag is saved, and a finished save puts the seal straight into its opened state without
 * rerunning the open event.
 */
using System.Collections;
using System.Linq;
using Fabric;
using Sound;
using UnityEngine;

namespace Game.Maze
{
    public class MazeSeal : MonoBehaviour, SaveGame.ISaveble
    {
        /// <summary>
        /// Parents whose children hold each colour's MazeTotem; OnEnable takes the first one found
        /// under each.
        /// </summary>
        public Transform RedTotem;
        public Transform GreenTotem;
        public Transform BlueTotem;
        public Transform PurpleTotem;

        /// <summary>
        /// Parents of the particle system each colour plays while its totem is unlocked; all four
        /// are stopped at enable.
        /// </summary>
        public Transform RedParticleFields;
        public Transform GreenParticleFields;
        public Transform BlueParticleFields;
        public Transform PurpleParticleFields;

        public MazeVines MazeVines;

        public GameObject TurningRedParticles;
        public GameObject SealBreakParticles;

        /// <summary>
        /// Inspector switch read only by OnValidate; ticking it in the editor jumps the seal to its
        /// opened state with all four trails on.
        /// </summary>
        public bool Unlocked;

        public SoundEvent TurningRedSound;
        public SoundEvent SealBreakSound;

        private MazeTotem _redTotem;
        private MazeTotem _greenTotem;
        private MazeTotem _blueTotem;
        private MazeTotem _purpleTotem;

        private ParticleSystem _redTotemParticles;
        private ParticleSystem _greenTotemParticles;
        private ParticleSystem _blueTotemParticles;
        private ParticleSystem _purpleTotemParticles;

        /// <summary>
        /// Latest unlocked state reported by each totem. These are not saved; each totem's Load
        /// replays its pebble insert and reports again, which rebuilds them.
        /// </summary>
        private bool _redTotemUnLocked;
        private bool _greenTotemUnLocked;
        private bool _blueTotemUnLocked;
        private bool _purpleTotemUnLocked;

        /// <summary>
        /// Set once the fourth totem completes the set or a finished save loads; from then on totem
        /// reports change nothing and the open event is not run again.
        /// </summary>
        private bool _hasFinished;

        /// <summary>
        /// Trail object of the totem whose report completed the set, or the purple one when opened
        /// from the inspector.
        /// </summary>
        public GameObject LastTotemParticle { get; private set; }
        
        /// <summary>
        /// Seconds between showing the red particles and clearing the colour effects in
        /// SwitchToRedParticles.
        /// </summary>
        private const float WaitBetweenParticleSwitch = .5f;
        public string EventOnOpen = "EnableOpenMaze";

        private void OnEnable()
        {
            // Resolves the totems and particle systems on every enable. The totems use the
            // reference set below to call TotemIsUnlocked, so this must run before any pebble or
            // rotation report.
            _redTotem = RedTotem.GetComponentInChildren<MazeTotem>();
            _greenTotem = GreenTotem.GetComponentInChildren<MazeTotem>();
            _blueTotem = BlueTotem.GetComponentInChildren<MazeTotem>();
            _purpleTotem = PurpleTotem.GetComponentInChildren<MazeTotem>();

            _redTotemParticles = RedParticleFields.GetComponentInChildren<ParticleSystem>();
            _greenTotemParticles = GreenParticleFields.GetComponentInChildren<ParticleSystem>();
            _blueTotemParticles = BlueParticleFields.GetComponentInChildren<ParticleSystem>();
            _purpleTotemParticles = PurpleParticleFields.GetComponentInChildren<ParticleSystem>();

            _redTotemParticles.Stop();
            _greenTotemParticles.Stop();
            _blueTotemParticles.Stop();
            _purpleTotemParticles.Stop();

            _redTotem.MazeSeal = this;
            _greenTotem.MazeSeal = this;
            _blueTotem.MazeSeal = this;
            _purpleTotem.MazeSeal = this;
            // Both break-open effects stay hidden until TurnParticlesRed and
            // StartParticlesOnColumns show them.
            TurningRedParticles.SetActive(false);
            SealBreakParticles.SetActive(false);
        }

        private void OnValidate()
        {
            // Relies on the totem fields filled in OnEnable.
            if (Unlocked)
            {
                UnlockMazeSeal();
                _redTotem.StartTrail();
                _greenTotem.StartTrail();
                _blueTotem.StartTrail();
                _purpleTotem.StartTrail();
                LastTotemParticle = _purpleTotem.TrailParticleObject;
            }
        }

        private void UnlockMazeSeal()
        {
            // Disabling each totem stops its Update and makes its CanInteract refuse turns, and
            // OnMazeUnlocked disables its top, so the puzzle can't change afterwards.
            enabled = false;

            _redTotem.OnMazeUnlocked();
            _redTotem.enabled = false;
            _greenTotem.OnMazeUnlocked();
            _greenTotem.enabled = false;
            _blueTotem.OnMazeUnlocked();
            _blueTotem.enabled = false;
            _purpleTotem.OnMazeUnlocked();
            _purpleTotem.enabled = false;

            // TotemIsUnlocked sets _hasFinished only after this call, so a live completion runs
            // the open event once. Load sets the flag first and skips it.
            if (!_hasFinished)
            {
                Director.Manuscriptor.RunEvent(EventOnOpen);   
            }
        }

        /// <summary>
        /// Number of totems currently unlocked, 0 to 4.
        /// </summary>
        private int UnlockCount =>
            new[] {_redTotemUnLocked, _greenTotemUnLocked, _purpleTotemUnLocked, _blueTotemUnLocked}.Count(t => t);

        private bool IsUnlocked()
        {
            return _redTotemUnLocked && _greenTotemUnLocked && _purpleTotemUnLocked && _blueTotemUnLocked;
        }

        public void TotemIsUnlocked(MazeTotem mazeTotem, bool unlocked)
        {
            // CheckAndUpdateTotem itself ignores reports once finished, so a late report changes
            // neither flags nor particles.
            CheckAndUpdateTotem(mazeTotem, unlocked);
            if (_hasFinished) return;
            if (IsUnlocked())
            {
                // Only the reporting totem's trail starts here; the other three keep theirs off.
                LastTotemParticle = mazeTotem.TrailParticleObject;
                UnlockMazeSeal();
                mazeTotem.StartTrail();
                _hasFinished = true;
            }
            else if (UnlockCount == 3)
            {
                // Runs on every report made while exactly three are unlocked, for example each
                // turn of the fourth totem that still leaves it wrong, not only on reaching three.
                Director.Manuscriptor.RunEvent("Unlocked3Totems");
            }
        }

        private void CheckAndUpdateTotem(MazeTotem mazeTotem, bool unlocked)
        {
            if (_hasFinished) return;
            // Totems are matched by reference, and a totem that is none of the four is ignored. A
            // false report stops its field, so the fields show which totems currently sit right.
            if (mazeTotem == _redTotem)
            {
                _redTotemUnLocked = unlocked;
                if (unlocked) _redTotemParticles.Play(); 
                else _redTotemParticles.Stop();
            }
            else if (mazeTotem == _greenTotem)
            {
                _greenTotemUnLocked = unlocked;
                if (unlocked) _greenTotemParticles.Play();
                else _greenTotemParticles.Stop();
            }
            else if (mazeTotem == _purpleTotem)
            {
                _purpleTotemUnLocked = unlocked;
                if (unlocked) _purpleTotemParticles.Play();
                else _purpleTotemParticles.Stop();
            }
            else if (mazeTotem == _blueTotem)
            {
                _blueTotemUnLocked = unlocked;
                if (unlocked) _blueTotemParticles.Play();
                else _blueTotemParticles.Stop();
            }
        }

        public void TurnParticlesRed()
        {
            // The coroutine shows the red particles at once and clears the colour effects half a
            // second later.
            StartCoroutine(SwitchToRedParticles());
        }

        public void StartParticlesOnColumns()
        {
            SealBreakParticles.SetActive(true);
        }

        public void FadeInVinesEmissive()
        {
            MazeVines.Activate();
        }
        
        public void PlayTurnRedSound()
        {
            AudioManager.QueueEvent(TurningRedSound, EventAction.PlaySound, gameObject);
        }
        
        public void PlaySealBreakSound()
        {
            AudioManager.QueueEvent(SealBreakSound, EventAction.PlaySound, MazeVines.gameObject);
        }
        
        private IEnumerator SwitchToRedParticles()
        {
            TurningRedParticles.SetActive(true);
            yield return new WaitForSeconds(WaitBetweenParticleSwitch);
            // The colour fields are both stopped and deactivated, and each totem's trail wisp is
            // hidden.
            _redTotemParticles.Stop();
            _greenTotemParticles.Stop();
            _blueTotemParticles.Stop();
            _purpleTotemParticles.Stop();
            
            _redTotem.TrailWisp.SetActive(false);
            _greenTotem.TrailWisp.SetActive(false);
            _blueTotem.TrailWisp.SetActive(false);
            _purpleTotem.TrailWisp.SetActive(false);
            
            _redTotemParticles.gameObject.SetActive(false);
            _greenTotemParticles.gameObject.SetActive(false);
            _blueTotemParticles.gameObject.SetActive(false);
            _purpleTotemParticles.gameObject.SetActive(false);
        }

        public void Save(SaveGame.SaveData saveData)
        {
            // Only completion is stored; the per-totem flags come back through the totems' own
            // loads.
            saveData.Put("MazeSeal_HasFinished", _hasFinished);
        }

        public void Load(SaveGame.SaveData saveData)
        {
            _hasFinished = saveData.GetBool("MazeSeal_HasFinished", _hasFinished);
            if (_hasFinished)
            {
                // Applies the end state without the open event, since the flag is already set. It
                // also clears each field and its children at once instead of letting live
                // particles fade out.
                UnlockMazeSeal();
                _redTotemParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                _greenTotemParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                _blueTotemParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                _purpleTotemParticles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
    }
}

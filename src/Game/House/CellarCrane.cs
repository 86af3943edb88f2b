/*
 * Moves a crane crate between three positions, Upper, Middle and Lower, each of which can be
 * raised or lowered. Each move plays a named animation and queues crank and crate sounds. Sideways
 * moves work only while the crate is raised and sweep back and forth across Middle, and at Upper
 * the crate refuses to lower. After every change, the cannon is told to hide whenever the crate
 * rests down in Middle. The position, the raised flag and the last two animation names are saved,
 * and loading jumps those clips to their last frame to rebuild the pose.
 */
using System.Collections;
using Characters.Player;
using Director;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Game.House
{
	public class CellarCrane : MonoBehaviour, ISaveble
	{
		public enum CraneCratePosition
		{
			Upper,
			Middle,
			Lower
		};
		
		public CannonShooter CannonShooter;
		public SoundEvent CrateSidewaysSound;
		public SoundEvent CrateUpSound;
		public SoundEvent CrateDownSound;
		public SoundEvent CantMoveCrankSound;
		public SoundEvent ForwardCrankSound;
		public SoundEvent BackwardCrankSound;
		public GameObject CraneHead;
		public string FirstUseEvent;
		public string LowerToMiddleAnimationName;
		public string MiddleToLowerAnimationName;
		public string MiddleToUpperAnimationName;
		public string UpperToMiddleAnimationName;
		public string CantMoveSidewaysAnimationName;
		public string MiddleUpAnimationName;
		public string MiddleDownAnimationName;
		public string LowerUpAnimationName;
		public string LowerDownAnimationName;
		public string AlreadyUpAnimationName;

		private CraneCratePosition _currentPosition = CraneCratePosition.Middle;
		private Animation _animation;
		/// <summary>
		/// The raised flag; only a raised crate can move sideways.
		/// </summary>
		private bool _isUp;
		/// <summary>
		/// The direction through Middle: false sends the next move from Middle to Upper, and true
		/// sends it to Lower. It starts false.
		/// </summary>
		private bool _goingLeft;
		private bool _hasLiftedBox;
		/// <summary>
		/// Kept so that Load can put the crane back into its last pose.
		/// </summary>
		private string _lastSidewayAnimation;
		private string _lastUpDownAnimation;

		private void Start()
		{
			_animation = GetComponent<Animation>();
			// The crate starts low in the middle (unless Load put it elsewhere), so the cannon starts hidden.
			CannonShooter.SetHasBox(_currentPosition == CraneCratePosition.Middle && !_isUp);
		}
		
		public void SwitchUpAndDown()
		{
			if (_isUp)
			{
				SwitchToDown();
			}
			else
			{
				SwitchToUp();
			}
			CannonShooter.SetHasBox(_currentPosition == CraneCratePosition.Middle && !_isUp);

			// FirstUseEvent runs on the first up or down attempt, even if that attempt is refused.
			if (!_hasLiftedBox)
			{
				_hasLiftedBox = true;
				Manuscriptor.RunEvent(FirstUseEvent);
			}
		}

		private void SwitchToUp()
		{
			switch (_currentPosition)
			{
				// Already at Upper, so the refusal clip plays and _isUp is left as it is.
				case CraneCratePosition.Upper:
					_animation.Play(AlreadyUpAnimationName);
					_lastUpDownAnimation = AlreadyUpAnimationName;
					AudioManager.QueueEvent(CantMoveCrankSound, gameObject:gameObject);
					break;
				case CraneCratePosition.Middle:
					_animation.Play(MiddleUpAnimationName);
					_lastUpDownAnimation = MiddleUpAnimationName;
					AudioManager.QueueEvent(CrateUpSound, gameObject:CraneHead);
					AudioManager.QueueEvent(ForwardCrankSound, gameObject:gameObject);
					_isUp = true;
					break;
				case CraneCratePosition.Lower:
					_animation.Play(LowerUpAnimationName);
					_lastUpDownAnimation = LowerUpAnimationName;
					AudioManager.QueueEvent(CrateUpSound, gameObject:CraneHead);
					AudioManager.QueueEvent(ForwardCrankSound, gameObject:gameObject);
					_isUp = true;
					break;
			}
		}

		private void SwitchToDown()
		{
			switch (_currentPosition)
			{
				// At Upper the crate cannot be lowered, so the same refusal clip plays and the
				// crate stays up.
				case CraneCratePosition.Upper:
					_animation.Play(AlreadyUpAnimationName);
					_lastUpDownAnimation = AlreadyUpAnimationName;
					AudioManager.QueueEvent(CantMoveCrankSound, gameObject:gameObject);
					break;
				case CraneCratePosition.Middle:
					_animation.Play(MiddleDownAnimationName);
					_lastUpDownAnimation = MiddleDownAnimationName;
					AudioManager.QueueEvent(CrateDownSound, gameObject:CraneHead);
					AudioManager.QueueEvent(BackwardCrankSound, gameObject:gameObject);
					_isUp = false;
					break;
				case CraneCratePosition.Lower:
					_animation.Play(LowerDownAnimationName);
					_lastUpDownAnimation = LowerDownAnimationName;
					AudioManager.QueueEvent(CrateDownSound, gameObject:CraneHead);
					AudioManager.QueueEvent(BackwardCrankSound, gameObject:gameObject);
					_isUp = false;
					break;
			}
		}
		
		public void SwitchSideways()
		{
			if (_isUp)
			{
				switch (_currentPosition)
				{
					// Upper and Lower each flip _goingLeft when the crate returns to Middle. From
					// the start at Middle, the sweep runs Middle, Upper, Middle, Lower, Middle,
					// Upper.
					case CraneCratePosition.Upper:
						_goingLeft = true;
						_currentPosition = CraneCratePosition.Middle;
						_animation.Play(UpperToMiddleAnimationName);
						_lastSidewayAnimation = UpperToMiddleAnimationName;
						AudioManager.QueueEvent(ForwardCrankSound, gameObject:gameObject);
						break;
					case CraneCratePosition.Middle:
						if (_goingLeft)
						{
							_currentPosition = CraneCratePosition.Lower;
							_animation.Play(MiddleToLowerAnimationName);
							_lastSidewayAnimation = MiddleToLowerAnimationName;
							AudioManager.QueueEvent(ForwardCrankSound, gameObject:gameObject);
						}
						else
						{
							_currentPosition = CraneCratePosition.Upper;
							_animation.Play(MiddleToUpperAnimationName);
							_lastSidewayAnimation = MiddleToUpperAnimationName;
							AudioManager.QueueEvent(BackwardCrankSound, gameObject:gameObject);
						}
						break;
					case CraneCratePosition.Lower:
						_goingLeft = false;
						_currentPosition = CraneCratePosition.Middle;
						_animation.Play(LowerToMiddleAnimationName);
						_lastSidewayAnimation = LowerToMiddleAnimationName;
						AudioManager.QueueEvent(BackwardCrankSound, gameObject:gameObject);
						break;
				}
				AudioManager.QueueEvent(CrateSidewaysSound, gameObject:CraneHead);
			}
			else
			{
				// While lowered, the crate stays put, and only the refusal clip and sound play.
				_animation.Play(CantMoveSidewaysAnimationName);
				_lastSidewayAnimation = CantMoveSidewaysAnimationName;
				AudioManager.QueueEvent(CantMoveCrankSound, gameObject:gameObject);
			}
			// The hidden-cannon condition is checked again after every move, including refused
			// ones.
			CannonShooter.SetHasBox(_currentPosition == CraneCratePosition.Middle && !_isUp);
		}

		public bool IsRunningAnimation()
		{
			return _animation.isPlaying;
		}

		public void SetPositionToUp()
		{
			// Raises the crate without the first-use event; at Upper this plays the refusal clip.
			SwitchToUp();
			CannonShooter.SetHasBox(_currentPosition == CraneCratePosition.Middle && !_isUp);
		}
		
		public void Save(SaveData saveData)
		{
			saveData.Put("CellarCrane_IsUp", _isUp);
			// Stored as the enum's integer, so the order Upper, Middle, Lower must not change if
			// saves are to stay readable.
			saveData.Put("CellarCrane_CurrentPosition", (int)_currentPosition);
			saveData.Put("CellarCrane_LastSidewayAnimation", _lastSidewayAnimation);
			saveData.Put("CellarCrane_LastUpDownAnimation", _lastUpDownAnimation);
		}
		
		public void Load(SaveData saveData)
		{
			_isUp = saveData.GetBool("CellarCrane_IsUp", _isUp);
			_currentPosition = (CraneCratePosition)saveData.GetInt("CellarCrane_CurrentPosition", (int)_currentPosition);
			CannonShooter.SetHasBox(_currentPosition == CraneCratePosition.Middle && !_isUp);
			_lastSidewayAnimation = saveData.GetString("CellarCrane_LastSidewayAnimation", _lastSidewayAnimation);
			_lastUpDownAnimation = saveData.GetString("CellarCrane_LastUpDownAnimation", _lastUpDownAnimation);
			// Fetched here as well, because the animation coroutine below needs the component even
			// if Load runs before Start.
			_animation = GetComponent<Animation>();
			
			StartCoroutine(LoadAnimation());
		}

		private IEnumerator LoadAnimation()
		{
			// A name that was never set is skipped. The up/down clip goes first and the sideways
			// clip 0.1 s later, so the sideways pose is set after the vertical one.
			if (!string.IsNullOrEmpty(_lastUpDownAnimation))
			{
				SetAnimationLastFrame(_lastUpDownAnimation, sample:true);
				yield return new WaitForSeconds(0.1f);
			}
			if (!string.IsNullOrEmpty(_lastSidewayAnimation))
			{
				SetAnimationLastFrame(_lastSidewayAnimation, sample:true);
			}
		}
		
		private void SetAnimationLastFrame(string lastAnimation, bool sample = false)
		{
			// CrossFade starts blending to the clip. Every state that is still enabled, both the
			// target and any state fading out, is then jumped to its end, and Sample writes that
			// pose at once instead of waiting for the next animation update.
			_animation.CrossFade(lastAnimation);
			foreach (AnimationState state in _animation)
			{
				if (state.enabled)
				{
					state.normalizedTime = 1f;
				}
			}
			if (sample)
			{
				_animation.Sample();
			}
		}
	}
}

using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Actions specific for set object transform.
    /// </summary>
    public class SetTransformNode : ManuscriptAction
	{
		/// <summary>
		/// Object Name in world.
		/// </summary>
		public string ObjectName;

		/// <summary>
		/// Should the object set position.
		/// </summary>
		public bool SetPosition;

		/// <summary>
		/// Should the object set euler angles.
		/// </summary>
		public bool SetRotation;

		/// <summary>
		/// World position if set position is true
		/// </summary>
		public Vector3 WorldPosition;

		/// <summary>
		/// Euler angles of the rotation if set rotation is true
		/// </summary>
		public Vector3 LocalEulerAngles;

		/// <summary>
		/// Speed for the lerp of the movement and the roation.
		/// </summary>
		public float Speed;

		/// <summary>
		/// Transform of the object.
		/// </summary>
		private Transform _objectTransform;

		/// <summary>
		/// return value of the action.
		/// </summary>
		private int _returnValue;

		/// <summary>
		/// Is this the first process.
		/// </summary>
		private bool _firstProcess;

		public override Vector2 NodeDrawSize
		{
			get
			{
                return base.NodeDrawSize + (Vector2.right *30f) + (Vector2.up * 150f);
			}
		}

		public override string Identifier
		{
			get
			{
				return "Game/Set Transform";
			}
		}

		public override string[] OutputNames
		{
			get
			{
				return new string[] { "Output", "Wait" };
			}
		}

		public override int ActiveOutput
		{
			get
			{
				return _returnValue;
			}
		}

		/// <summary>
		/// This has the same two-output pattern as SetPlayerTransformNode: output 0 fires on the
		/// first frame, and output 1 fires once every enabled channel is within 0.1. There is no
		/// timeout, so a target that is never reached holds this branch forever.
		/// </summary>
		public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			bool shouldProcess = true;

			if( _objectTransform != null )
			{
				if( SetPosition && Vector3.Distance( _objectTransform.position, WorldPosition ) > 0.1f )
				{
					// Speed is in units per second for position and degrees per second for
					// rotation, because one value drives both.
					_objectTransform.position = Vector3.MoveTowards( _objectTransform.position, WorldPosition, Time.deltaTime * Speed );
					shouldProcess = false;
				}

				if( SetRotation && Quaternion.Angle( _objectTransform.localRotation, Quaternion.Euler( LocalEulerAngles ) ) > 0.1f )
				{
					// The rotation is stepped as a quaternion, so it always turns the short way.
					// Going from 350 to 10 therefore turns through 20 degrees.
					_objectTransform.localRotation = Quaternion.RotateTowards( _objectTransform.localRotation, Quaternion.Euler( LocalEulerAngles ), Time.deltaTime * Speed );
					shouldProcess = false;
				}
			}

			if( _firstProcess )
			{
				_returnValue = 0;
				_firstProcess = false;

				ProcessWithoutDeactivate( manuscriptHandler, currentManuscript );
			}
			else if( shouldProcess )
			{
				_returnValue = 1;
				base.Process( manuscriptHandler, currentManuscript );
			}
		}

		public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			base.EnterNode(manuscriptHandler, currentManuscript);

			_firstProcess = true;
			_returnValue = 0;

			// If the object is missing, the transform is null and the node finishes on its second
			// frame without moving anything.
			GameObject go = GameObject.Find( ObjectName );

			_objectTransform = go != null ? go.transform : null;
		}
	}
}

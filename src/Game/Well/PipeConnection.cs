/*
 * Marks one end of a pipe as joined when another end faces it. When a collider tagged
 * PipeConnection enters the trigger, neither side may be connected yet, and their child-forward
 * directions must be more than 178 degrees apart. If so, a coroutine sets IsConnected after 0.1 s.
 * Leaving the trigger before then cancels the coroutine, and leaving later clears the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Well
{
	public class PipeConnection : MonoBehaviour
	{
		private const float oppositeDegrees = 178;

		public bool IsConnected { get; private set; }
		public PipePiece Parent { get; set; }

		public GameObject OtherConnection { get; private set; }

		public Vector3 GetDirection
		{
			// The first child's forward axis is the direction the opening points. The child must
			// exist, or GetChild throws.
			get { return transform.GetChild(0).forward; }
		}

		private void Start()
		{
		}

		private void OnTriggerEnter(Collider other)
		{
			if (!IsConnected && other.tag.Equals("PipeConnection"))
			{
				var otherPipeConnection = other.gameObject.GetComponent<PipeConnection>();
				if (!otherPipeConnection.IsConnected && IsOpposite(otherPipeConnection))
				{
					StartCoroutine(WaitToConnect());
					OtherConnection = other.gameObject;
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (OtherConnection != null && OtherConnection == other.gameObject)
			{
				StopAllCoroutines();
				IsConnected = false;
				OtherConnection = null;
			}
		}

		private bool IsOpposite(PipeConnection otherConnection)
		{
			// Vector3.Angle returns 0 to 180, so only pairs within 2 degrees of pointing straight
			// at each other pass.
			var dot = Vector3.Angle((otherConnection.GetDirection), GetDirection);
			return dot > oppositeDegrees;
		}

		private void OnDrawGizmosSelected()
		{
			if (transform.GetChild(0) != null)
			{
				Gizmos.color = IsConnected ? Color.cyan : Color.magenta;
				Gizmos.DrawLine(transform.position, transform.position + GetDirection * 0.1f);
			}
		}

		private IEnumerator WaitToConnect()
		{
			yield return new WaitForSeconds(0.1f);
			IsConnected = true;
		}
	}
}

/*
 * Sphere trigger that reveals unfinished EndStones inside it and hides them on exit or when
 * disabled; each stone scales its points by its distance relative to Radius.
 */
namespace Game.TheEnd
{
  using System.Collections.Generic;
  using UnityEngine;

  public class RevealStoneArea : MonoBehaviour
  {
    private List<EndStone> _endStones = new List<EndStone>(2);

    public float Radius { get; private set; }

    void Start()
    {
      // SphereCollider.radius is in local units, so the object's scale does not enter Radius.
      this.Radius = this.GetComponent<SphereCollider>().radius;
    }

    private void OnDisable()
    {
      foreach (EndStone endStone in this._endStones)
      {
        // Stones the player is viewing or has finished stay visible when the area turns off.
        if (!endStone.IsViewing && !endStone.IsDone)
        {
          endStone.HideStone();
        }
      }

      this._endStones.Clear();
    }

    private void OnTriggerEnter(Collider other)
    {
      if (other.tag.Equals("EndStone"))
      {
        var endStone = other.GetComponentInChildren<EndStone>();

        if (!endStone.IsDone)
        {
          endStone.RevealStone(this);
        }

        this._endStones.Add(endStone);
      }
    }

    private void OnTriggerExit(Collider other)
    {
      if (other.tag.Equals("EndStone"))
      {
        var endStone = other.GetComponentInChildren<EndStone>();
              
        if (!endStone.IsDone)
        {
          endStone.HideStone();
        }

        this._endStones.Remove(endStone);
      }
    }
  }
}

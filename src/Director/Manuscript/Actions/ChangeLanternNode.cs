/*
 * On entry, picks up or drops the single PickupableCandle instance according to ChangeTo.
 */
using UnityEngine;
using MireVia;

namespace Director.Manuscript.Actions
{
    public class ChangeLanternNode : ManuscriptAction
    {
        public ChangeLanternMode ChangeTo;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 11; }
        }

        public override string Identifier
        {
            get { return "Player/Lantern"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            // Pickup and SoftPickup both call PickUp and differ only in the flag they pass, true
            // versus false. Drop always passes false. A ChangeLanternMode value not listed here
            // leaves the candle untouched.
            switch (ChangeTo)
            {
                case ChangeLanternMode.Pickup:
                    PickupableCandle.Instance.PickUp(true);
                    break;
                case ChangeLanternMode.Drop:
                    PickupableCandle.Instance.Drop(false);
                    break;
                case ChangeLanternMode.SoftPickup:
                    PickupableCandle.Instance.PickUp(false);
                    break;
            }
        }
    }
}

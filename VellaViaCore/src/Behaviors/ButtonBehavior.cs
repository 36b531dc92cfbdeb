/*
 * Turns touches on a sprite into clicks: a press or move inside the sprite's collision shape arms
 * the button and records that touch's id, and a release of the same touch disarms it and fires the
 * callback only when the release is still inside.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;

namespace VellaVia.Core.Behaviors
{
    public class ButtonBehavior : Behavior
    {
        private readonly Action<TouchLocation> m_onClickCallback;
        private int m_currentTouchId;
        public bool IsDown { get; private set; }

        public ButtonBehavior(Sprite sprite, Action<TouchLocation> onClickCallback)
            : base(sprite)
        {
            m_onClickCallback = onClickCallback;

            // Checked at construction because HandleTouch reads Collision without a null check.
            if (sprite.Collision == null)
            {
                throw new NullReferenceException("ButtonBehavior requires a sprite collision object.");
            }
        }

        public override void Initialize()
        {
            Type = BehaviorType.Input;
        }

        public override bool HandleTouch(TouchLocation touch)
        {
            if (!IsDown &&
                (touch.State == TouchLocationState.Pressed || touch.State == TouchLocationState.Moved)
                )
            {
                // Arming needs the touch inside the shape; while armed this block is skipped, so
                // another finger cannot take the button over.
                if (Sprite.Collision.CollidingWith(touch.Position))
                {
                    IsDown = true;
                    m_currentTouchId = touch.Id;
                    return true;
                }
            }

            if (IsDown && touch.Id == m_currentTouchId &&
                touch.State == TouchLocationState.Released)
            {
                IsDown = false;

                // Releasing outside cancels the click; false reports the touch as not consumed.
                if (!Sprite.Collision.CollidingWith(touch.Position))
                {
                    return false;
                }

                m_onClickCallback(touch);
                return true;
            }

            return false;
        }
    }
}

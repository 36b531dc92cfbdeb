/*
 * Collects input once per frame: Update keeps the previous keyboard state, copies the touch
 * panel's touches, and turns the left mouse button into a synthetic touch with a fixed id, so
 * touch handlers also work with a mouse. GetInputStateWorld then returns copies of those touches
 * transformed by a given matrix, such as a camera's ViewPortToWorld.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace VellaVia.Core
{
    public class InputState
    {
        public List<TouchLocation> TouchState;
    }

    public class Input
    {
        /// <summary>
        /// Fixed id so the mouse touch keeps one identity from press to release, which
        /// ButtonBehavior compares.
        /// </summary>
        private const int MouseTouchId = 9999;

        private MouseState m_currentMouseState;
        public KeyboardState CurrentKeyboardState;
        private MouseState m_previousMouseState;

        public KeyboardState PreviousKeyboardState;
        public List<TouchLocation> TouchState;

        public Input()
        {
            TouchState = new List<TouchLocation>();
            m_currentMouseState = new MouseState();
            CurrentKeyboardState = new KeyboardState();
        }

        public void Update()
        {
            // Keeping both states lets callers detect key edges, such as a key down now but up
            // before.
            PreviousKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();

            // Cleared each update, so the list holds only this frame's touches.
            TouchState.Clear();

            TouchState.AddRange( TouchPanel.GetState() );

            m_previousMouseState = m_currentMouseState;
            m_currentMouseState = Mouse.GetState();

            // Up to down gives Pressed, held down gives Moved even when the cursor is still, down
            // to up gives Released, and up on both frames adds nothing.
            if ( m_currentMouseState.LeftButton == ButtonState.Pressed )
            {
                if ( m_previousMouseState.LeftButton == ButtonState.Released )
                {
                    TouchState.Add(
                        new TouchLocation(
                            MouseTouchId,
                            TouchLocationState.Pressed,
                            new Vector2( m_currentMouseState.Position.X, m_currentMouseState.Position.Y ) ) );
                }
                else
                {
                    // Moved touches carry the previous mouse position as their previous location,
                    // which GetInputStateWorld keeps.
                    TouchState.Add(
                        new TouchLocation(
                            MouseTouchId,
                            TouchLocationState.Moved,
                            new Vector2( m_currentMouseState.Position.X, m_currentMouseState.Position.Y ),
                            TouchLocationState.Moved,
                            new Vector2( m_previousMouseState.Position.X, m_previousMouseState.Position.Y ) ) );
                }
            }
            else if ( m_currentMouseState.LeftButton == ButtonState.Released &&
                      m_previousMouseState.LeftButton == ButtonState.Pressed )
            {
                TouchState.Add(
                    new TouchLocation(
                        MouseTouchId,
                        TouchLocationState.Released,
                        new Vector2( m_currentMouseState.Position.X, m_currentMouseState.Position.Y ),
                        TouchLocationState.Moved,
                            new Vector2( m_previousMouseState.Position.X, m_previousMouseState.Position.Y )));
            }
        }

        public List<TouchLocation> GetInputStateWorld( Matrix deviceToWorld )
        {
            var worldTouches = new List<TouchLocation>( TouchState.Count );
            TouchLocation prev;
            foreach ( TouchLocation tl in TouchState )
            {
                // When a previous location exists it is transformed with the same matrix, so both
                // points stay in one space.
                if ( tl.TryGetPreviousLocation( out prev ) )
                {
                    worldTouches.Add( new TouchLocation( tl.Id, tl.State, Vector2.Transform( tl.Position, deviceToWorld ),
                        prev.State, Vector2.Transform( prev.Position, deviceToWorld ) ) );
                }
                else
                {
                    worldTouches.Add( new TouchLocation( tl.Id, tl.State, Vector2.Transform( tl.Position, deviceToWorld ) ) );
                }
            }

            return worldTouches;
        }
    }
}

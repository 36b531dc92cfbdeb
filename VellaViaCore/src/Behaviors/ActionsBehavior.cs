/*
 * Runs a sprite's actions through a queue: AddAction enqueues, and each Update moves startable
 * actions into the current list, updates every current action once, then removes those that
 * expired.
 */
using System.Collections.Generic;

namespace VellaVia.Core.Behaviors
{
    public class ActionsBehavior : Behavior
    {
        /// <summary>
        /// Actions not yet started, in arrival order; since starting stops at the first action that
        /// cannot start, a waiting action also holds back any concurrent ones queued behind it.
        /// </summary>
        private Queue<Action> m_pendingActions = new Queue<Action>();

        private List<Action> m_currentActions = new List<Action>();
        /// <summary>
        /// Expired actions are gathered here and removed after the loop, because removing from
        /// m_currentActions inside its foreach would throw.
        /// </summary>
        private List<Action> m_expiredActions = new List<Action>();

        public ActionsBehavior(Sprite sprite) : base(sprite)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Type = BehaviorType.Updateable;
        }

        public void AddAction(Action action)
        {
            m_pendingActions.Enqueue(action);
        }

        public override void Update()
        {
            base.Update();

            // Pending actions start in order: a concurrent one at once, one that waits for the
            // previous only when no action is current.
            while (m_pendingActions.Count > 0 &&
                   (m_pendingActions.Peek().Concurrence == Action.ActionConcurrence.Concurrent || m_currentActions.Count == 0))
            {
                m_currentActions.Add(m_pendingActions.Dequeue());
            }

            foreach (Action a in m_currentActions)
            {
                a.Update();

                if (a.IsExpired)
                {
                    m_expiredActions.Add(a);
                }
            }

            foreach (Action a in m_expiredActions)
            {
                m_currentActions.Remove(a);
            }

            m_expiredActions.Clear();
        }
    }
}

/*
 * Shared message dispatcher with deferred delivery. Messages posted with EnqueueMessage are held
 * until the next HandleMessages call, which runs every handler registered for each message's type
 * id, in registration order. Two queues are swapped on each call, so messages posted while
 * handlers run wait for the following call instead of extending the current one.
 */
using System;
using System.Collections.Generic;

namespace VellaVia.Core
{
    public class MessageQueue
    {
        #region Static Properties (1)

        private static MessageQueue s_instanceInternal;
        public static MessageQueue Instance
        {
            // Created lazily on first access and shared from then on.
            get { return s_instanceInternal ?? (s_instanceInternal = new MessageQueue()); }
        }

        #endregion Static Properties (1)

        #region Classes (1)

        public class Message
        {
            public readonly int TypeId;
            public readonly object UserData;

            public Message(int typeId, object userData)
            {
                TypeId = typeId;
                UserData = userData;
            }
        }

        #endregion Classes (1)

        #region Fields (3)

        private readonly Dictionary<int, List<Action<Message>>> m_messageHandlers = new Dictionary<int, List<Action<Message>>>();
        /// <summary>
        /// Starting capacity only; the queue grows past 100 as needed.
        /// </summary>
        private Queue<Message> m_currentQueue = new Queue<Message>(100);
        private Queue<Message> m_nextQueue = new Queue<Message>(100);

        #endregion Fields (3)

        #region Methods (4)

        // Public Methods (4) 

        public void EnqueueMessage(int messageTypeId, object userData = null)
        {
            EnqueueMessage(new Message(messageTypeId, userData));
        }

        public void EnqueueMessage(Message message)
        {
            // Goes to the next queue even during HandleMessages.
            m_nextQueue.Enqueue(message);
        }

        public void AddMessageHandler(int messageType, Action<Message> handler)
        {
            List<Action<Message>> handlers;
            if (!m_messageHandlers.TryGetValue(messageType, out handlers))
            {
                handlers = new List<Action<Message>>();
                m_messageHandlers.Add(messageType, handlers);
            }
            handlers.Add(handler);
        }

        public void HandleMessages()
        {
            // After the swap m_nextQueue is the emptied queue from the previous call, ready to
            // take messages posted by the handlers below.
            var temp = m_currentQueue;
            m_currentQueue = m_nextQueue;
            m_nextQueue = temp;

            while (m_currentQueue.Count > 0)
            {
                var message = m_currentQueue.Dequeue();

                List<Action<Message>> handlers;
                // Messages whose type has no registered handler are dequeued and dropped.
                if (m_messageHandlers.TryGetValue(message.TypeId, out handlers))
                {
                    foreach (var handler in handlers)
                    {
                        handler(message);
                    }
                }
            }

            m_currentQueue.Clear();
        }

        #endregion Methods (4)
    }
}

using UnityEngine;
using System.Collections.Generic;
using System;

namespace AudienceNetwork
{
    public class AdHandler : MonoBehaviour
    {
        /// <summary>
        /// The queue is static and shared by every instance, and locked as ad callbacks queue from
        /// other threads. Actions queued while it drains run in the same frame.
        /// </summary>
        private static readonly Queue<Action> executeOnMainThreadQueue = new Queue<Action>();

        public void executeOnMainThread(Action action) {
            lock (executeOnMainThreadQueue) executeOnMainThreadQueue.Enqueue(action);
		}

		public virtual void Update()
        {
            while (executeOnMainThreadQueue.Count > 0)
            {
                Action action;
                lock (executeOnMainThreadQueue) action = executeOnMainThreadQueue.Dequeue();
                action.Invoke();
            }
        }

        public void removeFromParent()
        {
            // Destroys only this component, not its GameObject.
            Destroy(this);
        }
    }
}

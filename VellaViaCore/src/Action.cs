/*
 * Base for actions that an owner updates repeatedly until IsExpired is set; Concurrence governs
 * when one may start.
 */
using System;

namespace VellaVia.Core
{
	public abstract class Action
	{
	    public enum ActionConcurrence
	    {
	        WaitForPrevious,
            Concurrent
	    }

        public ActionConcurrence Concurrence;

        public bool IsExpired;

        public virtual void Update()
        {
        }
	    
	}
}

/*
 * Base of every scene component: it holds the owning engine, scene and node, offers per-frame
 * hooks, and destroys in two steps, where Destroy only queues the component on the scene and
 * DestroyFinal later detaches it and marks it destroyed.
 */
using System;

namespace NorreLor
{
    public abstract class Component
    {

        public Engine Engine { get; internal set; }
        public Scene Scene { get; internal set; }

        [BESerialize]
        public SceneNode SceneNode { get; internal set; }

        public bool Processed { get; internal set; }

        public virtual void Preprocess()
        {
        }
        public virtual void Update(float elapsedTime)
        {
        }

        [BESerialize]
        public Guid Guid { get; internal set; } = Guid.NewGuid();

        public bool Destroyed { get; internal set; }

        /// <summary>
        /// Cameras are refused here, and a component already marked destroyed is not queued again.
        /// </summary>
        public void Destroy()
        {
            if (this is Camera)
            {
                throw new Exception("Can't destroy the camera!");
            }

            if (Destroyed)
                return;

            Scene._componentsToDestroy.Add(this);
        }

        internal void EnsureNotDestroyed()
        {
            if (Destroyed)
            {
                throw new ObjectDisposedException(GetType().Name, "Trying to call a member of a destroyed Component");
            }
        }

        internal virtual void DestroyFinal(bool parentCall = false)
        {
            if (Destroyed)
                return;
            // With parentCall true the node's component list is left untouched, so the caller
            // handles removal.
            if (!parentCall)
                SceneNode._components.Remove(this);
            Destroyed = true;
        }

    }
}

/*
 * Base for components that receive per-frame GUI drawing and keyboard and mouse events; every
 * handler is an empty virtual hook, so subclasses override only the events they need.
 */
namespace NorreLor
{
    public abstract class Controller : Component
    {
        /// <summary>
        /// Only forwards to the base teardown, passing parentCall unchanged.
        /// </summary>
        internal override void DestroyFinal(bool parentCall = false)
        {
            base.DestroyFinal(parentCall);
        }

        public virtual void OnUpdateGUI()
        {
        }

        public virtual void OnKeyPressed(KeyCode key)
        {
        }

        public virtual void OnKeyReleased(KeyCode key)
        {
        }

        public virtual void OnMouseMoved(int deltaX, int deltaY)
        {
        }

        public virtual void OnMouseButtonDown(MouseButton button)
        {
        }

        public virtual void OnMouseButtonUp(MouseButton button)
        {
        }
    }
}

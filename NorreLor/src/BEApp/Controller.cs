namespace NorreLor
{
    /// <summary>
    /// Base of the demo's controllers: Node.Controller sets ParentNode; Update runs once per frame
    /// and FixedUpdate once per logic step.
    /// </summary>
    public abstract class Controller
    {
        public Node ParentNode { get; set; }

        public virtual void Preprocess() { }
        public virtual void Update(float dt) { }
        public virtual void FixedUpdate(float dt) { }
    }
}

/*
 * Wraps a native engine handle in an abstract base class that a game subclasses. The constructor
 * creates the handle, Init builds the scene, a default camera, the native callbacks and a scene
 * graph controller before calling OnInit, and Run then hands control to the native loop. The
 * native side calls OnUpdate each frame, which moves newly created components through
 * preprocessing into the active list, updates them, and then finalizes queued components and
 * nodes. GUI and input callbacks are forwarded to every Controller component in the scene, and
 * Dispose releases the handle once.
 */
using System;
using System.Linq;

namespace NorreLor
{
    public abstract class Engine : IDisposable
    {
        /// <summary>
        /// Handle returned by Engine_Create; IntPtr.Zero means no engine exists, which Init, Run
        /// and Dispose check before using it.
        /// </summary>
        internal IntPtr _native;
        /// <summary>
        /// The callback delegates are held in fields so they stay reachable while native code keeps
        /// pointers to them; a marshalled delegate collected by the GC would leave the native side
        /// calling into freed memory.
        /// </summary>
        private Native.OnUpdateDelegate OnUpdateCallback;
        private Native.OnDestroyDelegate OnDestroyCallback;
        private Native.OnUpdateGUIDelegate OnUpdateGUICallback;
        private Native.OnKeyPressedDelegate OnKeyPressedCallback;
        private Native.OnKeyReleasedDelegate OnKeyReleasedCallback;
        private Native.OnMouseMovedDelegate OnMouseMovedCallback;
        private Native.OnMouseButtonDownDelegate OnMouseButtonDownCallback;
        private Native.OnMouseButtonUpDelegate OnMouseButtonUpCallback;

        /// <summary>
        /// Last value sent to the native side, so reading InputGameMode needs no native call.
        /// </summary>
        private bool _inputGameMode = false;
        private bool disposedValue;

        #region Properties
        public Scene Scene { get; private set; }
        /// <summary>
        /// Each read queries the native window size, fetching both dimensions and keeping only the
        /// width; ScreenHeight does the same for the height.
        /// </summary>
        public int ScreenWidth
        {
            get
            {
                Native.Engine_GetWindowSize(_native, out int width, out int height);
                return width;
            }
        }
        public int ScreenHeight
        {
            get
            {
                Native.Engine_GetWindowSize(_native, out int width, out int height);
                return height;
            }
        }
        public bool InputGameMode
        {
            get => _inputGameMode;
            set
            {
                _inputGameMode = value;
                Native.Engine_SetInputGameMode(_native, value);
            }
        }
        #endregion

        public Engine()
        {
            _native = Native.Engine_Create();
        }

        public void Init()
        {
            // Init does nothing without a handle, and if Engine_Init returns false, Scene stays
            // null and OnInit is never called.
            if (_native == IntPtr.Zero)
            {
                return;
            }

            // Init the engine
            if (Native.Engine_Init(_native))
            {
                // Scene
                IntPtr nativeSceneManager = Native.Engine_GetSceneManager(_native);
                // Scene must exist before the camera and the callbacks are set up, because
                // OnUpdate and every input handler read Scene.
                Scene = new Scene(this, nativeSceneManager);

                // Default Camera
                SceneNode camNode = Scene.RootNode.CreateChild("Camera");
                Camera cam = camNode.CreateComponent<Camera>();
                cam.Name = "DefaultCam";
                // The camera sits at (0, 15, 30) and is aimed at (0, 5, 0) in world space; the
                // transform is updated after moving the node and before LookAt runs.
                camNode.Position = new Vector3(0.0f, 15.0f, 30.0f);
                camNode.UpdateTransform();
                camNode.LookAt(new Vector3(0.0f, 5.0f, 0.0f), TransformSpace.TS_WORLD);
                Scene.DefaultCamera = cam;

                // User callbacks
                OnUpdateCallback = new Native.OnUpdateDelegate(OnUpdate);
                Native.Engine_SetOnUpdateCallback(_native, OnUpdateCallback);

                OnDestroyCallback = new Native.OnDestroyDelegate(OnDestroy);
                Native.Engine_SetOnDestroyCallback(_native, OnDestroyCallback);

                OnUpdateGUICallback = new Native.OnUpdateGUIDelegate(OnUpdateGUI);
                Native.Engine_SetOnUpdateGUICallback(_native, OnUpdateGUICallback);

                OnKeyPressedCallback = new Native.OnKeyPressedDelegate(OnKeyPressed);
                Native.Engine_SetOnKeyPressedCallback(_native, OnKeyPressedCallback);

                OnKeyReleasedCallback = new Native.OnKeyReleasedDelegate(OnKeyReleased);
                Native.Engine_SetOnKeyReleasedCallback(_native, OnKeyReleasedCallback);

                OnMouseMovedCallback = new Native.OnMouseMovedDelegate(OnMouseMoved);
                Native.Engine_SetOnMouseMovedCallback(_native, OnMouseMovedCallback);

                OnMouseButtonDownCallback = new Native.OnMouseButtonDownDelegate(OnMouseButtonDown);
                Native.Engine_SetOnMouseButtonDownCallback(_native, OnMouseButtonDownCallback);

                OnMouseButtonUpCallback = new Native.OnMouseButtonUpDelegate(OnMouseButtonUp);
                Native.Engine_SetOnMouseButtonUpCallback(_native, OnMouseButtonUpCallback);

                // Create the scene graph controller component
                Scene.RootNode.CreateComponent<SceneGraphController>();

                // User init
                OnInit();
            }
        }

        /// <summary>
        /// Returns 1 when no engine was created, otherwise whatever Engine_Run returns.
        /// </summary>
        public int Run()
        {
            if (_native == IntPtr.Zero)
            {
                return 1;
            }

            return Native.Engine_Run(_native);
        }

        /// <summary>
        /// Registered as the native destroy callback; it finalizes the whole node tree starting
        /// from the root.
        /// </summary>
        internal void OnDestroy()
        {
            Scene.RootNode.DestroyFinal(false);
        }

        public virtual void OnInit()
        {
        }

        /// <summary>
        /// Runs three phases in a fixed order: components created since the last frame are moved
        /// into both the preprocess queue and _components, then preprocessed, then updated, and
        /// finally queued components and nodes are finalized.
        /// </summary>
        public virtual void OnUpdate(float elapsedTime)
        {
            // Process the components that are to be preprocessed
            foreach (Component component in Scene._componentsCreated)
            {
                Scene._componentsToPreprocess.Add(component);
                Scene._components.Add(component);
            }
            Scene._componentsCreated.Clear();

            foreach (Component component in Scene._componentsToPreprocess)
            {
                component.Preprocess();
                component.Processed = true;

                // Only the first NewtonWorld preprocessed becomes the default; later ones never
                // replace it while it is set.
                if(component is NewtonWorld && Scene.DefaultNewtonWorld == null)
                {
                    Scene.DefaultNewtonWorld = component as NewtonWorld;
                }
            }
            // The update loop next skips components that are not yet processed or are flagged
            // Destroyed, so a component destroyed earlier in the frame stays in _components but is
            // not updated until the cleanup below removes it.
            Scene._componentsToPreprocess.Clear();

            // Update the components
            foreach (Component component in Scene._components.Where(x => { return x.Processed && !x.Destroyed; }))
            {
                component.Update(elapsedTime);
            }

            // Clean up the destroyed components and scene nodes
            foreach (Component component in Scene._componentsToDestroy)
            {
                // Removal happens only here, after enumeration of _components in the update loop
                // has finished.
                Scene._components.Remove(component);
                component.DestroyFinal(false);
            }
            Scene._componentsToDestroy.Clear();

            // Nodes are finalized after the components queued this frame, using the same
            // non-disposing call.
            foreach (SceneNode node in Scene._nodesToDestroy)
            {
                node.DestroyFinal(false);
            }
            Scene._nodesToDestroy.Clear();
        }

        /// <summary>
        /// Overrides of this or of any input handler below replace the forwarding to Controller
        /// components unless they call the base method.
        /// </summary>
        public virtual void OnUpdateGUI()
        {
            // Special case for controllers
            foreach (var controller in Scene._components.OfType<Controller>())
            {
                controller.OnUpdateGUI();
            }
        }

        public virtual void OnKeyPressed(KeyCode key)
        {
            // Special case for controllers
            foreach (var controller in Scene._components.OfType<Controller>())
            {
                controller.OnKeyPressed(key);
            }
        }

        public virtual void OnKeyReleased(KeyCode key)
        {
            // Special case for controllers
            foreach (var controller in Scene._components.OfType<Controller>())
            {
                controller.OnKeyReleased(key);
            }
        }

        public virtual void OnMouseMoved(int deltaX, int deltaY)
        {
            // Special case for controllers
            foreach (var controller in Scene._components.OfType<Controller>())
            {
                controller.OnMouseMoved(deltaX, deltaY);
            }
        }

        public virtual void OnMouseButtonDown(MouseButton button)
        {
            // Special case for controllers
            foreach (var controller in Scene._components.OfType<Controller>())
            {
                controller.OnMouseButtonDown(button);
            }
        }

        public virtual void OnMouseButtonUp(MouseButton button)
        {
            // Special case for controllers
            foreach (var controller in Scene._components.OfType<Controller>())
            {
                controller.OnMouseButtonUp(button);
            }
        }

        public Vector2 MouseCoords
        {
            get
            {
                // Reads the mouse position from native code without the engine handle, so it does
                // not depend on Init having run.
                Native.Engine_GetMouseState(out int x, out int y);
                return new Vector2(x, y);
            }
        }

        /// <summary>
        /// The work runs at most once, guarded by disposedValue, and is the same whether reached
        /// from Dispose or the finalizer; the update callback is cleared before Engine_Destroy
        /// frees the handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (_native != IntPtr.Zero)
                {
                    Native.Engine_SetOnUpdateCallback(_native, null);
                    OnUpdateCallback = null;
                    Native.Engine_Destroy(_native);
                    _native = IntPtr.Zero;
                    Scene = null;
                }

                disposedValue = true;
            }
        }

        ~Engine()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Prevents the finalizer from calling Dispose(false) again after explicit disposal.
            GC.SuppressFinalize(this);
        }
    }
}

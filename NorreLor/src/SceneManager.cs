/*
 * Keeps the scene's shared objects in one instance reached through static properties. Init must
 * run before any property is read, since each one dereferences that instance. The constructor
 * compiles the named shader programs, places a default camera and light under the root, and
 * creates the image-based-lighting materials. Init then has those materials generate their cube
 * maps and lookup texture. The node queries walk the tree from the root into one list reused
 * across calls.
 */
using System.Collections.Generic;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using NorreLor;

namespace NorreLor
{
    class SceneManager
    {
        /// <summary>
        /// Stays null until Init creates it; every static property below reads through it.
        /// </summary>
        public static SceneManager _instance;

        private GameWindow _gameWindow;
        private Node _rootNode;
        private Camera _activecamera;
        private DirectionalLight _light;
        private Skybox _skybox;
        private RenderState _renderState;
        private PerformanceInfo _perfInfo;
        private Material _debugMaterial;
        private IrradianceMapMaterial _irradianceMapMaterial;
        private PrefilterMapMaterial _prefilterMapMaterial;
        private BRDFMaterial _brdfMaterial;
        private bool _debugAll;
        private float _logictween;
        private float _physicstween;

        private List<Node> _sceneNodes;

        public static GameWindow GameWindow => _instance._gameWindow;
        public static Node RootNode => _instance._rootNode;

        public static Camera ActiveCamera
        {
            get { return _instance._activecamera; }
            set { _instance._activecamera = value; }
        }

        public static DirectionalLight DirectionalLight => _instance._light;
        public static Skybox Skybox => _instance._skybox;
        public static RenderState RenderState => _instance._renderState;
        public static PerformanceInfo PerformanceInfo => _instance._perfInfo;
        public static IrradianceMapMaterial IrradianceMapMaterial => _instance._irradianceMapMaterial;
        public static PrefilterMapMaterial PrefilterMapMaterial => _instance._prefilterMapMaterial;
        public static BRDFMaterial BRDFMaterial => _instance._brdfMaterial;
        public static Material DebugMaterial => _instance._debugMaterial;

        public static bool DebugAll
        {
            get { return _instance._debugAll; }
            set { _instance._debugAll = value; }
        }

        public static float LogicTween 
        { 
            get{ return _instance._logictween;} 
            internal set{_instance._logictween = value ;}
        }
        public static float PhysicsTween 
        { 
            get{ return _instance._physicstween;} 
            internal set{_instance._physicstween = value ;}
        }

        private SceneManager(GameWindow gameWindow)
        {
            _gameWindow = gameWindow;
            _rootNode = new Node("Scene Root");
            _renderState = new RenderState();
            _perfInfo = new PerformanceInfo(gameWindow, 120);

            //PBR without any textures
            ShaderManager.CreateShader("PBR_NOTEXTURE", @"Shaders/pbr.vert", @"Shaders/pbr_notexture.frag");
            //PBR with textures supplied as uniforms
            ShaderManager.CreateShader("PBR_TEXTURED", @"Shaders/pbr.vert", @"Shaders/pbr_textured.frag");

            // Each name can be registered only once, because ShaderManager adds it to a dictionary
            // that rejects duplicates.
            ShaderManager.CreateShader("SKYBOX", @"Shaders/skybox.vert", @"Shaders/skybox.frag");
            ShaderManager.CreateShader("SHADOWMAP", @"Shaders/shadowmap.vert", @"Shaders/shadowmap.frag");
            ShaderManager.CreateShader("IRRADIANCE", @"Shaders/irradiancemap.vert", @"Shaders/irradiancemap.frag");
            ShaderManager.CreateShader("PREFILTER", @"Shaders/prefilter.vert", @"Shaders/prefilter.frag");
            ShaderManager.CreateShader("BRDF", @"Shaders/brdf.vert", @"Shaders/brdf.frag");
            ShaderManager.CreateShader("DEBUG", @"Shaders/debug.vert", @"Shaders/debug.frag");

            //debug materials
            _debugMaterial = new DebugMaterial();

            //create a default camera
            Camera defaultCam = new Camera(_gameWindow);
            // LookAt returns a view matrix, so its inverse places the camera at (10,10,10) facing
            // (0,4,0).
            defaultCam.LocalTransform = Matrix4.LookAt(new Vector3(10, 10, 10), new Vector3(0, 4, 0), Vector3.UnitY).Inverted(); 
            _rootNode.AddNode(defaultCam);
            defaultCam.Controller = new CameraController(_gameWindow);
            _activecamera = defaultCam;


            //create directional light
            _light = new DirectionalLight();
            // The same inversion places the light at (-5,10,6) facing the origin, the direction
            // its shadow projection looks along.
            _light.LocalTransform = Matrix4.LookAt(new Vector3(-5, 10, 6), new Vector3(0, 0, 0), Vector3.UnitY).Inverted(); ;
            _rootNode.AddNode(_light);

            //create skybox
            _skybox = new Skybox();
            _irradianceMapMaterial = new IrradianceMapMaterial(32, 32);
            _prefilterMapMaterial = new PrefilterMapMaterial(128, 128);
            _brdfMaterial = new BRDFMaterial(512, 512);
        }

        internal static void Init(GameWindow gameWindow)
        {
            // Only the first call builds the instance and later arguments are ignored, but the
            // three generation steps below run again on every call.
            if (_instance == null)
            {
                _instance = new SceneManager(gameWindow);
            }

            _instance._irradianceMapMaterial.GenerateCubemap();
            // Seamless cube-map filtering, which blends across face edges, is switched on after
            // the irradiance map is generated and before the prefiltered map.
            GL.Enable(EnableCap.TextureCubeMapSeamless);
            _instance._prefilterMapMaterial.GenerateCubemap();
            _instance._brdfMaterial.GenerateTexture();
        }

        /// <summary>
        /// Returns every node depth-first, parent before children; a root with children A and B,
        /// where A has child C, gives root, A, C, B.
        /// </summary>
        public static List<Node> GetAllNodes()
        {
            if (_instance._sceneNodes == null)
            {
                _instance._sceneNodes = new List<Node>();
            }
            // Both queries return the same list object, so any later call clears and refills a
            // list a caller may still hold.
            _instance._sceneNodes.Clear();
            _instance.FetchNodes(_instance._rootNode, _instance._sceneNodes);
            return _instance._sceneNodes;
        }

        private void FetchNodes(Node root, List<Node> nodeList)
        {
            nodeList.Add(root);
            foreach (var child in root.Children)
            {
                FetchNodes(child, nodeList);
            }
        }

        /// <summary>
        /// Works like GetAllNodes but keeps only nodes of type T; children of a non-matching node
        /// are still searched.
        /// </summary>
        public static List<Node> GetAllNodesOfType<T>()
        {
            if (_instance._sceneNodes == null)
            {
                _instance._sceneNodes = new List<Node>();
            }
            _instance._sceneNodes.Clear();
            _instance.FetchNodesOfType<T>(_instance._rootNode, _instance._sceneNodes);
            return _instance._sceneNodes;
        }

        private void FetchNodesOfType<T>(Node root, List<Node> nodeList)
        {
            if (root is T)
            {
                nodeList.Add(root);
            }
            foreach (var child in root.Children)
            {
                FetchNodesOfType<T>(child, nodeList);
            }
        }
    }
}

/*
 * Builds a 10 by 10 grid of box nodes under its own node and moves their heights as a shifting
 * sine-cosine wave. Turning GetPhysical on gives the boxes physics bodies and colliders, and the
 * wave stops placing them; turning it off destroys those components. Preprocess must run first,
 * because Update and UpdateModelParams index the array it fills. The private _isphysical flag
 * records which mode was last applied, so each switch is handled once, in the Update after the
 * property changes.
 */
using System;
using System.Linq;

namespace MyGame {
    public class GridController : NorreLor.Controller {
        private bool _castShadows;

        /// <summary>
        /// Setting this pushes the value to every live box model at once; before processing it only
        /// stores the value, and Preprocess later copies it.
        /// </summary>
        [NorreLor.Inspectable]
        public bool CastShadows {
            get => _castShadows;
            set {
                _castShadows = value;
                UpdateModelParams();
            }
        }

        [NorreLor.Inspectable]
        public bool GetPhysical { get; set; }

        [NorreLor.Inspectable]
        public float Amplitude { get; set; } = 1f;

        [NorreLor.Inspectable]
        public float Frequency { get; set; } = 3f;

        private NorreLor.SceneNode[] grid;

        private bool _isphysical;


        private const int xSize = 10;
        private const int ySize = 10;
        private const int layers = 1;
        private const float stride = 1.1f;
        /// <summary>
        /// Centers the grid on the node: with 10 boxes and stride 1.1 the offset is 4.5 * 1.1 =
        /// 4.95, so columns run from -4.95 to 4.95.
        /// </summary>
        private const float xOffset = ((xSize / 2f) - 0.5f) * stride;
        private const float yOffset = ((ySize / 2f) - 0.5f) * stride;

        /// <summary>
        /// Wave phase, advanced by Frequency times elapsed seconds on each Update.
        /// </summary>
        private float offset = 0;

        public override void Preprocess() {
            grid = new NorreLor.SceneNode[xSize * ySize * layers];

            for(int i = 0; i < layers; i++) {
                for(int j = 0; j < ySize; j++) {
                    for(int k = 0; k < xSize; k++) {
                        // Row-major flattened index, e.g. layer 0, row 3, column 7 gives 37.
                        int index = i * ySize * xSize + j * xSize + k;
                        // Both numbers are padded to two digits, e.g. column 7, row 3 gives "Node
                        // 07_03".
                        grid[index] = SceneNode.CreateChild($"Node {k.ToString().PadLeft(2,'0')}_{j.ToString().PadLeft(2,'0')}");

                        // Height is sin((offset+k)*0.628) * cos((offset+j)*0.628) * Amplitude plus
                        // i * Amplitude per layer; at offset 0 every box in column 0 sits at
                        // height 0, since sin 0 is 0.
                        var amp = (float)(Math.Sin((offset + k) * 0.628f) * Math.Cos((offset + j) * 0.628f)) * Amplitude;
                        grid[index].Position = new NorreLor.Vector3(k * stride - xOffset, i * Amplitude + amp, j * stride - yOffset);

                        var model = grid[index].CreateComponent<NorreLor.Model>();
                        model.Mesh = "Box";
                        model.CastShadows = _castShadows;
                        model.Material = "Red";
                    }
                }
            }
        }

        public override void Update(float elapsedTime) {
            for(int i = 0; i < layers; i++) {
                for(int j = 0; j < ySize; j++) {
                    for(int k = 0; k < xSize; k++) {
                        int index = i * ySize * xSize + j * xSize + k;
                        // Boxes that were destroyed elsewhere are skipped.
                        if(grid[index] != null && !grid[index].Destroyed) {
                            // On the Update that switches physics on, each box is reset to its
                            // wave position and identity orientation before the body and collider
                            // are added.
                            if(GetPhysical && !_isphysical) {
                                var amp = (float)(Math.Sin((offset + k) * 0.628f) * Math.Cos((offset + j) * 0.628f)) * Amplitude;
                                grid[index].Position = new NorreLor.Vector3(k * stride - xOffset, i * Amplitude + amp, j * stride - yOffset);
                                grid[index].Orientation = NorreLor.Quaternion.Identity;
                                grid[index].CreateComponent<NorreLor.NewtonBody>();
                                grid[index].CreateComponent<NorreLor.NewtonBoxCollider>();
                            } else if(!GetPhysical && _isphysical) {
                                // Switching off destroys the first body and the first collider
                                // found on each box, if there are any.
                                grid[index].GetComponents<NorreLor.NewtonBody>().FirstOrDefault()?.Destroy();
                                grid[index].GetComponents<NorreLor.NewtonBoxCollider>().FirstOrDefault()?.Destroy();
                            }

                            // _isphysical changes only after the loop, so this check still sees
                            // the old mode: boxes gaining bodies are placed once more here, and
                            // boxes losing them return to the wave on the next frame.
                            if(!_isphysical) {
                                var amp = (float)(Math.Sin((offset + k) * 0.628f) * Math.Cos((offset + j) * 0.628f)) * Amplitude;
                                grid[index].Position = new NorreLor.Vector3(k * stride - xOffset, i * Amplitude + amp, j * stride - yOffset);
                            }
                        }
                    }
                }
            }

            // The mode flag flips only after every box has been handled, so all boxes see the same
            // mode in one pass.
            if (GetPhysical && !_isphysical) {
                _isphysical = true;
            }

            if (!GetPhysical && _isphysical) {
                _isphysical = false;
            }

            offset += Frequency * elapsedTime;
        }

        private void UpdateModelParams() {
            // Before Preprocess the grid array is still null, so the setter only stores the value.
            if(!Processed) {
                return;
            }

            for(int i = 0; i < layers; i++) {
                for(int j = 0; j < ySize; j++) {
                    for(int k = 0; k < xSize; k++) {
                        int index = i * ySize * xSize + j * xSize + k;
                        if(grid[index] != null && !grid[index].Destroyed) {
                            // Takes the first Model on each box, which is the one Preprocess
                            // added.
                            grid[index].GetComponents<NorreLor.Model>().FirstOrDefault().CastShadows = _castShadows;
                        }
                    }
                }
            }
        }
    }
}

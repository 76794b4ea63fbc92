// Stand-in for Particle Playground: a particle system whose manipulator targets are only held.
using System.Collections.Generic;
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC : MonoBehaviour
    {
        public List<ManipulatorObjectC> manipulators = new List<ManipulatorObjectC> { new ManipulatorObjectC() };
    }

    public class ManipulatorObjectC
    {
        public PlaygroundTransformC transform = new PlaygroundTransformC();
    }

    public class PlaygroundTransformC
    {
        public Vector3 position;
    }
}

// Stand-in for the Dynamic Shadow Projector plug-in: DrawTargetObject only draws shadows, so it is empty.
using UnityEngine;

namespace DynamicShadowProjector
{
    public class DrawTargetObject : MonoBehaviour { }
}

// Stands in for the skeletal-animation runtime's engine namespace (Spine.Unity). The game's files only
// import the namespace; this component is the namespace's one type.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
	}
}

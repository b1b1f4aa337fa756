using UnityEngine;

namespace UnitySteer
{
	/// <summary>
	/// Structure representing a movable point's position relative to a segment of a path:
	/// tangent- and outside-components of the position as well as current segment index.
	/// </summary>
	/// <seealso cref="IPath.MapPointToSegment(Vector3)"/>
	/// <seealso cref="IPath.MapGlobalToLocal(Vector3, ref int)"/>
	public struct PathRelativePosition
	{
		/// <summary>
		/// The outside component: the distance of the point from the segment to the
		/// closest located point on the segment spine. Point must not necessarily lay
		/// with interior of the segment
		/// </summary>
		public float outside;

		/// <summary>
		/// The tangent component: the vector from the path origin to the closest located
		/// point on the segment spine.
		/// </summary>
		public Vector3 tangent;

		/// <summary>
		/// The index of the path segment.
		/// </summary>
		public int segmentIndex;
	}
}

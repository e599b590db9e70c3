using UnityEngine;
#if UNITY_EDITOR	
using UnityEditor;
#endif

namespace tk2dRuntime
{
	/// <summary>
	/// Interface for forcing a rebuild of a component for sprite collection.
	/// Used post sprite collection build for the inspector.
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Returns true if component uses the sprite collection, to prevent spurious rebuilds
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

		/// <summary>
		/// Build or rebuild the component's sprite / mesh data
		/// No mutator calls will be called in this, rendered data is always
		/// directly created out of source data here.
		/// </summary>
		void ForceBuild();
	}
}

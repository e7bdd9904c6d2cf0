using UnityEngine;

#region Namespaces
namespace UnityStandardAssets.Water
{
#endregion

	/// <summary>
	/// Scrolls the wave offset for the shared material.
	/// </summary>
	[ ExecuteInEditMode ] // Make water live-update even when not in play mode.
	public class WaterBasic : MonoBehaviour
	{
		#region Work methods
					
		void Update()
		{

			Renderer renderer = GetComponent<Renderer>();

			if( !renderer)
				return;

			// sharedMaterial is edited, so every renderer using this material animates together.
			Material mat = renderer.sharedMaterial;

			if( !mat)
				return;

			Vector4 waveSpeed = mat.GetVector( "WaveSpeed" );
			float waveScale = mat.GetFloat( "_WaveScale" );

			// Calculate the time.
			float t = Time.time / 20f;

			// Calculate the offset;
			Vector4 offset = waveSpeed * ( t * waveScale );

			// Set the new offset.
			mat.SetVector
			(
					"_WaveOffset"
				,	new Vector4( Mathf.Repeat( offset.x, 1f ), Mathf.Repeat( offset.y, 1f ), Mathf.Repeat( offset.z, 1f ), Mathf.Repeat( offset.w, 1f ) )
			);
		}

		#endregion
	}
}

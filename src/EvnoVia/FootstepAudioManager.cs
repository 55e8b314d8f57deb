using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVia
{
	// Listens to the ThirdPersonCharacter instance callbacks and play the correct footstep sounds, based on the terrain's texture.
	[RequireComponent(typeof(AudioSource))]
	public class FootstepAudioManager : MonoBehaviour
	{
		[Serializable] public class TerrainTextureInfo
		{
			public int[] indexArray;
			public AudioClip audioClip;
		}

		[Header("Parameters")]
		[SerializeField] public List<TerrainTextureInfo> _terrainTextureInfoList = new List<TerrainTextureInfo>(); // Terrain's texture indexes to audioclip mapping.
		[SerializeField] public AudioClip _footstepWoodAudioClip; // Wood audioclip.
		[SerializeField] public AudioClip _footstepStoneAudioClip; // Stone audioclip.

		[SerializeField] public Vector2 _randomPitchRange = Vector2.zero;

		[Header("External References")]
		[SerializeField] public ThirdPersonCharacter _thirdPersonCharacter;

		SortedDictionary<int, AudioClip> m_texIndexToAudioClip = new SortedDictionary<int, AudioClip>();

		void Awake()
		{
			// Map terrain texture indexes to audioclip
			for ( int i=0; i!=_terrainTextureInfoList.Count; ++i )
			{
				// Each texture index may appear in only one entry; Dictionary.Add throws on a
				// duplicate index across or within entries.
				for ( int j=0; j!=_terrainTextureInfoList[i].indexArray.Length; ++j )
				{
					m_texIndexToAudioClip.Add( _terrainTextureInfoList[i].indexArray[j], _terrainTextureInfoList[i].audioClip );
				}
			}
		}

		void OnFootstepCb()
		{
			// Only the first ground collider decides the surface when several are touched.
			if ( _thirdPersonCharacter.ActiveGroundColliders.Count > 0 )
			{
				FootstepSurface footstepSurface = _thirdPersonCharacter.ActiveGroundColliders[0].gameObject.GetComponent<FootstepSurface>();
				// Ground without a FootstepSurface, or with none of the surface types, plays nothing.
				if ( footstepSurface != null )
				{
					switch ( footstepSurface.FootstepSurfaceType )
					{
						case FootstepSurface.footstep_surface_type.FOOTSTEP_SURFACE_TERRAIN:
						{
							// A main texture under the character with no mapped clip plays nothing.
							AudioClip terrainClip;
							if( !m_texIndexToAudioClip.TryGetValue( TerrainSurfaceUtils.GetMainTexture( transform.position ), out terrainClip ) )
								return;
							GetComponent<AudioSource>().clip = terrainClip;
							break;
						}
						case FootstepSurface.footstep_surface_type.FOOTSTEP_SURFACE_WOOD:
						{
							GetComponent<AudioSource>().clip = _footstepWoodAudioClip;
							break;
						}
						case FootstepSurface.footstep_surface_type.FOOTSTEP_SURFACE_STONE:
						{
							GetComponent<AudioSource>().clip = _footstepStoneAudioClip;
							break;
						}
						default:
							return;
					}
					// Random.Range with floats is inclusive; the default zero range plays every
					// step at pitch 0.
					GetComponent<AudioSource>().pitch = UnityEngine.Random.Range( _randomPitchRange.x, _randomPitchRange.y );
					GetComponent<AudioSource>().Play();
				}
			}
		}
	}
}

/*
 * Plain audio record holding two float volumes, music and sound effects.
 */
namespace BVModels
{
	public class AudioState
	{
		public float musicVolume;
		public float soundFXVolume;
	}
}

using UnityEngine;

namespace CysaTra.Video
{
	/// <summary>
	/// Video player wrapping a movie texture from a video asset.
	/// </summary>
	public class VideoPlayer
	{
		// The attached asset
        private CrossPlatformVideo m_assetPlayed;
		
		// Texture correlated to the video
		private Texture m_tex;

        public VideoPlayer() { }

		public static void Initialize()
		{
		}

		/// <summary>
		/// Create a video player from a video asset, do not play it yet !
		/// </summary>
		/// <returns>The video player instance</returns>
		/// <param name="asset">The video asset to play.</param>
		public static VideoPlayer Create( CysaTra.Video.CrossPlatformVideoAsset asset)
		{
			
			VideoPlayer ret = new VideoPlayer();
			
			ret.m_assetPlayed = CrossPlatformVideo.CreateFromAsset(asset);

			// The texture is fetched once at creation; GetTexture returns this cached reference.
			ret.m_tex = ret.m_assetPlayed.GetTexture();
			
			return ret;
		}

		/// <summary>
		/// Gets the texture of the video.
		/// </summary>
		/// <returns>The video texture.</returns>
		public Texture GetTexture()
		{
				return m_tex;
		}

		/// <summary>
		/// Plays the video
		/// </summary>
		public void Play()
		{
            m_assetPlayed.Play();
 		}

		/// <summary>
		/// Stops the video
		/// </summary>
		public void Stop()
		{
            m_assetPlayed.Stop();
		}

		/// <summary>
		/// Determines whether the video is finished. 
		/// </summary>
		public bool IsFinished()
		{
            // Delegates to CrossPlatformVideo.IsFinished, which never becomes true in the shown
            // code.
            return m_assetPlayed.IsFinished;
		}

		public void Update()
		{
            m_assetPlayed.Update();
        }
		

	}
}

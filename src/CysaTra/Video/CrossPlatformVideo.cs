/*
 * Stores a video's path, size and MovieTexture as a Unity asset. It builds from that asset a
 * runtime object whose texture and playback calls go straight to the MovieTexture.
 */
using UnityEngine;


namespace CysaTra.Video
{
    public class CrossPlatformVideoAsset : ScriptableObject
    {
        public string StreamingAssetsVideoPath;
        public int VideoWidth;
        public int VideoHeight;
        public UnityEngine.MovieTexture NonHardwareVideo;
    }

	public class CrossPlatformVideo
	{
		public string StreamingAssetsVideoPath;
		public int VideoWidth;
		public int VideoHeight;
        public bool IsFinished
        {
            get
            {
                return this.m_isFinished;
            }
        }
        private bool m_isFinished;

        public UnityEngine.MovieTexture NonHardwareVideo;
        /// <summary>
        /// Copies the asset's fields into a new object with m_isFinished false. The MovieTexture
        /// reference is shared, so players made from one asset drive the same texture.
        /// </summary>
        public static CrossPlatformVideo CreateFromAsset(CrossPlatformVideoAsset asset)
        {
            return new CrossPlatformVideo()
            {
                StreamingAssetsVideoPath = asset.StreamingAssetsVideoPath,
                NonHardwareVideo = asset.NonHardwareVideo,
                VideoWidth = asset.VideoWidth,
                VideoHeight = asset.VideoHeight,
                m_isFinished = false
            };
        }
		
		public Texture GetTexture()
		{
                return NonHardwareVideo;
		}

        public void Update()
        {
        }
		

		/// <summary>
		/// NonHardwareVideo must be set on the asset, since Play, Stop and Pause call it directly.
		/// </summary>
		public void Play()
		{       
			NonHardwareVideo.Play();
		}
		
		public void Stop()
		{
			NonHardwareVideo.Stop();
        }
		
		public void Pause()
		{
			NonHardwareVideo.Pause();
		}

		~CrossPlatformVideo()
		{

        }
	};
}

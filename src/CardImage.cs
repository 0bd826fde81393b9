using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace ZenroLio
{
	/// <summary>
	/// Shows a card's still sprite and swaps in a video preview when played; locked cards always
	/// show the locked image and ignore Play and Stop.
	/// </summary>
	public class CardImage : MonoBehaviour
	{
		public bool Playing { get { return playing; } }
		private CardVO cardVO;
		private Sprite mainImage;
		private VideoPlayer videoPlayer;
		private VideoClip videoClip;
		private RenderTexture renderTexture;
		private RawImage image;
		private bool playing;
		private bool locked;
		private ResourceRequest loadingRequest;

		void Awake()
		{
			image = GetComponent<RawImage>();
			videoPlayer = GetComponentInChildren<VideoPlayer>();
		}

		void Update()
		{	
			// The video lacks the last frame so we force it to pause on the last frame
			if (videoPlayer.isPlaying)
			{
				// frameCount is unsigned, so it is cast to long; for a 100-frame clip playback
				// pauses at frame 99.
				if (videoPlayer.frame == (long)(videoPlayer.frameCount - 1ul))
				{
					videoPlayer.Pause();
				}
			}
		}

		public void Load(CardVO cardVO)
		{
			this.cardVO = cardVO;
			locked = false;
			string imageName = "FinalSprites/CarImages/" + cardVO.image;
			if (cardVO.locked) {
				locked = true;
				imageName = "FinalSprites/CarImages/lockedcarimage";
			}		
			// Resources.Load returns null when no sprite has this name, and the next line would
			// then throw.
			mainImage = Resources.Load<Sprite>(imageName);
			image.texture = mainImage.texture;
		}

		public void Play()
		{
			if (locked) return;

			playing = true;

			// A new 436x288 target with a 24-bit depth buffer is made on every Play; Stop destroys
			// it.
			renderTexture = new RenderTexture(436, 288, 24);
			videoPlayer.targetTexture = renderTexture;

			// Load the video asynchornously so we don't slow down the animation
			loadingRequest = Resources.LoadAsync<VideoClip>("Videos/" + cardVO.video);
			loadingRequest.completed += (o) =>
			{
				// Stopped before the clip loaded: the still sprite stays and the video stays stopped.
				if (!playing) return;
				videoClip = (VideoClip)loadingRequest.asset;
				videoPlayer.clip = videoClip;
				videoPlayer.Play();
				// Invoke the DoPlay after a delay, this allows the video to update first, otherwise you get the last frame for a split second
				Invoke("DoPlay", 0.35f);
			};
		}

		public void Stop()
		{
			if (locked) return;

			playing = false;
			// A pending DoPlay or DoSwap is cancelled and the still sprite goes back before the
			// video stops, so the render texture is never shown after it is destroyed.
			CancelInvoke();
			image.texture = mainImage.texture;
			videoPlayer.Stop();

			videoPlayer.targetTexture = null;
			Destroy(renderTexture);
			renderTexture = null;

			videoPlayer.clip = null;
			// Releases the clip loaded by Play so repeated previews do not keep clips in memory.
			Resources.UnloadAsset(videoClip);
			videoClip = null;
		}

		private void DoPlay()
		{
			// Rewinds to the first frame before the swap so the preview does not open on a stale
			// frame.
			videoPlayer.time = 0;
			// Invoke the swap after a delay to give the video time to start after resetting the frame to zero
			Invoke("DoSwap", 0.2f);
		}

		private void DoSwap()
		{
			image.texture = renderTexture;
		}

		private void CleanUp()
		{
			GC.Collect();
		}
	}
}

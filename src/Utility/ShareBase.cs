using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace UnityGame.Utility
{
	/// <summary>
	/// Sharing through the device plugin. Images go through one file, _SharePath.
	/// </summary>
	public class ShareBase : MonoBehaviour
	{
		protected string _SharePath;

		protected virtual void Start()
		{
			_SharePath = Path.Combine(Application.persistentDataPath, "share.png");
		}

		/// <summary>
		/// With withImage, the image at _SharePath is attached.
		/// </summary>
		protected void Twitter(string text, bool withImage, UnityAction cb)
		{
			if (withImage)
			{
				Plugins.ShareTextAndImage(text, _SharePath);
			}
			else
			{
				Plugins.ShareText(text);
			}
			cb?.Invoke();
		}

		/// <summary>
		/// Writes the sprite's texture to _SharePath as PNG.
		/// </summary>
		protected void CreateShareImage(Sprite sprite, UnityAction cb)
		{
			WritePng(sprite.texture);
			cb?.Invoke();
		}

		/// <summary>
		/// Captures the whole screen at the end of this frame into _SharePath and gives it back
		/// as a Sprite.
		/// </summary>
		protected void CreateScreenShot(UnityAction<Sprite> cb)
		{
			StartCoroutine(CaptureScreen(cb));
		}

		protected void SavePicture(UnityAction cb)
		{
			Plugins.SavePictureToGallery(_SharePath);
			cb?.Invoke();
		}

		private IEnumerator CaptureScreen(UnityAction<Sprite> cb)
		{
			yield return new WaitForEndOfFrame();

			var tex = new Texture2D(Screen.width, Screen.height);
			tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			tex.Apply();
			WritePng(tex);
			cb?.Invoke(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
		}

		private void WritePng(Texture2D tex)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_SharePath));
			File.WriteAllBytes(_SharePath, tex.EncodeToPNG());
		}
	}
}

/*
 * Records the active scene's build index in Awake, then checks it each frame. When a different
 * scene becomes active, fades _Splash to transparent over _FadeSec seconds and then destroys its
 * own GameObject.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityGame.Utility
{
	public class Splash : MonoBehaviour
	{
		[SerializeField]
		private float _FadeSec = 0.5f;
		[SerializeField]
		private RectTransform _Splash;

		private int _BuildIndex;

		private void Awake()
		{
			_BuildIndex = SceneManager.GetActiveScene().buildIndex;
		}

		private void Start()
		{
		}

		private void Update()
		{
			if (_BuildIndex != SceneManager.GetActiveScene().buildIndex)
			{
				_BuildIndex = SceneManager.GetActiveScene().buildIndex;
				LeanTween.alpha(_Splash, 0, _FadeSec)
					.setOnComplete(
						() =>
						{
							Destroy(gameObject);
						});
			}
		}
	}
}

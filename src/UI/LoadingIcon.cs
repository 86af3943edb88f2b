/*
 * Shows the Image and runs the Animator on this object only while SceneLoader reports scenes
 * loading; both start disabled. Update polls every frame but touches the components only when the
 * loading state differs from the previous frame, which _activeBefore records.
 */
using Director;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LoadingIcon : MonoBehaviour
    {
        private Animator _animator;
        private Image _image;
        private bool _activeBefore;

        private void Start()
        {
            _image = GetComponent<Image>();
            _image.enabled = false;
            _animator = GetComponent<Animator>();
            _animator.enabled = false;
        }

        private void Update()
        {
            var isLoading = SceneLoader.Instance.IsLoadingScenes();
            if (isLoading != _activeBefore)
            {
                _image.enabled = isLoading;
                _animator.enabled = isLoading;
            }

            _activeBefore = isLoading;
        }
    }
}

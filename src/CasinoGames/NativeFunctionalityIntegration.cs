using System;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// Stand-in for the device's native share sheet and photo gallery, which a desktop build does
    /// not have: sharing puts the text on the clipboard, and the gallery answer comes from the
    /// host (OnPhotoPicked).
    /// </summary>
    public class NativeFunctionalityIntegration
    {
        public static readonly NativeFunctionalityIntegration SharedInstance = new NativeFunctionalityIntegration();

        private Action<Sprite> _onPhotoChosen;

        public void ShareText(string text)
        {
            GUIUtility.systemCopyBuffer = text;
            Debug.Log("Shared text : " + text);
        }

        /// <summary>
        /// Opens the gallery; the callback waits for the picked photo.
        /// </summary>
        public void ChoosePhotoFromGallary(Action<Sprite> callBack)
        {
            _onPhotoChosen = callBack;
            Debug.Log("Gallery opened, waiting for a photo");
        }

        /// <summary>
        /// The gallery's answer: image file bytes (PNG or JPG). Returns false when no gallery
        /// request is open. Bytes that are not an image answer null.
        /// </summary>
        public bool OnPhotoPicked(byte[] imageBytes)
        {
            if (_onPhotoChosen == null)
            {
                Debug.LogWarning("No gallery request is open");
                return false;
            }

            Sprite sprite = null;
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(imageBytes))
            {
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
            }

            Action<Sprite> callBack = _onPhotoChosen;
            _onPhotoChosen = null;
            callBack(sprite);
            return true;
        }
    }
}

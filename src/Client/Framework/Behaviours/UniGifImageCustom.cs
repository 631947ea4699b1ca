/*
 * Loads a GIF file from disk, decodes it with UniGif into a list of textures, and cycles them on a
 * RawImage at a fixed 10 frames per second. Load reads the whole file into memory, starts the
 * decoding coroutine and marks the component loaded in the completion callback; Update does
 * nothing until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.Behaviours
{
    public class UniGifImageCustom : MonoBehaviour
    {
        [HideInInspector] public bool loaded { get; private set; }

        private List<UniGif.GifTexture> gifTextureList;

        private RawImage _image;

        private int currentFrame;

        private float interval;

        private float frameRate = 10f;

        private RawImage image
        {
            get
            {
                if (_image == null)
                {
                    _image = GetComponent<RawImage>();
                }
                return _image;
            }
        }

        public void Load(string path, Action<float> progress, Action onCompleted)
        {
            // A second Load after success reports full progress and completes at once, without
            // reading the file again.
            if (loaded)
            {
                progress(1);
                onCompleted();
                return;
            }
            // A missing file only logs a message; neither progress nor onCompleted is called.
            if (!File.Exists(path))
            {
                Debug.Log("UniGifImageCustom File["+path+"]がありません");
                return;
            }
            //GIFファイルの読み込み
            FileStream fs = null;
            byte[] data = default(byte[]);//動画像のバイナリデータ
            try
            {
                fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);
            }
            finally
            {
                if(fs != null) fs.Close();
            }

            StartCoroutine(UniGif.GetTextureListCoroutine(data, progress, (gifTexList, loopCount, width, height) => {
                Debug.Log("コンバート完了");
                // The decoded frames are copied into a new list, and playback restarts from the
                // first frame.
                gifTextureList = new List<UniGif.GifTexture>(gifTexList);
                currentFrame = 0;
                loaded = true;
                onCompleted();
            }, FilterMode.Bilinear, TextureWrapMode.Clamp, true));
        }

        private void Update()
        {
            if (!loaded)
            {
                return;
            }
            if (gifTextureList == null)
            {
                return;
            }
            if (gifTextureList.Count == 0)
            {
                return;
            }
            // interval starts at 0, so the first frame shows on the first Update after loading;
            // later frames follow every 1/frameRate = 0.1 seconds.
            interval -= Time.deltaTime;
            if (interval > 0)
            {
                return;
            }
            // Wraps to frame 0 after the last frame, so the animation loops.
            image.texture = gifTextureList[currentFrame++].m_texture2d;
            if (currentFrame >= gifTextureList.Count)
            {
                currentFrame = 0;
            }

            interval = 1f / frameRate;
        }
    }
}

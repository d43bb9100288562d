using System;
using UnityEngine;

namespace IxsaBex
{
    // Uploads a picture to the share server, which stores it and answers {"address": "<path under URL_Prefix>"}.
    public class SharePictureRequest : RequestBase
    {
        public const string UploadPath = "upload";

        public void UploadFile(Texture2D data, Action<string> done, Action<string> error)
        {
            if (data == null)
            {
                error("No picture to upload");
                return;
            }
            Post(UploadPath, data.EncodeToPNG(), "image/png", done, error);
        }
    }
}

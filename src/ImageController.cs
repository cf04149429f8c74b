/*
 * Reloads the images of an existing ImageList from files in a directory, using each image key as
 * the file name. Any image whose file cannot be read or decoded is replaced by an icon from the
 * embedded resources. The caller's list object is kept and refilled, so anything already holding a
 * reference to it sees the new images.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace AgentOutlookAddIn
{
    internal class ImageController
    {
        #region private members

        private string path;

        #endregion

        #region constructor

        public ImageController(string _path)
        {
            path = _path;
        }

        #endregion

        #region public functions

        public void ReloadDynamicImages(ImageList staticImages)
        {
            // The images are built in a separate list with the same size, transparency and colour
            // depth. The caller's list is cleared only after every key has been handled.
            var newImageList = new ImageList();
            newImageList.ImageSize = staticImages.ImageSize;
            newImageList.TransparentColor = staticImages.TransparentColor;
            newImageList.ColorDepth = staticImages.ColorDepth;

            foreach (string key in staticImages.Images.Keys)
            {
                var filePath = StringUtils.CombinePaths(new string[] {path, key});
                try
                {
                    var bytes = File.ReadAllBytes(filePath);
                    var stream = new MemoryStream(bytes);
                    newImageList.Images.Add(key, Image.FromStream(stream));
                }
                catch (Exception)
                {
                    AddinLogger.Instance.Log(AddinLogger.LogPriority.Error,
                        "Missing Icon in: \"" + filePath + "\", fallback - using default icon");
                    // The fallback resource name is the key with its last extension removed and
                    // each '-' changed to '_'. For example, "sync-error.ico" becomes "sync_error".
                    var resourceString = key.Remove(key.LastIndexOf('.')).Replace('-', '_');
                    var resource = Properties.Resources.ResourceManager.GetObject(resourceString);
                    newImageList.Images.Add(key,((Icon)resource).ToBitmap());
                }
            }
            // The list is emptied and refilled in place, so the caller's ImageList instance is not
            // replaced.
            staticImages.Images.Clear();

            foreach (string key in newImageList.Images.Keys)
            {
                staticImages.Images.Add(key, newImageList.Images[key]);
            }
        }

        #endregion
    }
}

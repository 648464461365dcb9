/*
 * Builds a field for photo, audio and video entries from a file chooser, a status line, a download
 * button and a preview image. ChooseFile reads the picked file whole and stores it as base64,
 * together with its upload chunks, under a fresh content GUID. It then sets the value to Captured
 * and saves the response itself before signalling the change. Responses the server already holds
 * carry "No Change" and count as filled. For photos, the download button raises ImageDownloadEvent
 * with the server value ID and the extras' indexes, and the callback shows one returned image.
 * RefreshControl derives the status, the button's visibility and the preview from the response's
 * value and chunk object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Canvas.BusinessLayer.Model;
using Canvas.BusinessLayer.Services;
using Microsoft.Win32;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// A photo (or audio / video) entry: the user picks a file, whose content is kept as upload
    /// chunks under a new content GUID and saved at once (image responses are not saved with the
    /// sheet). A photo is shown. Images that only the server holds ("No Change") can be
    /// downloaded for viewing (ImageDownloadEvent).
    /// </summary>
    public class FileField : CanvasFieldBase
    {
        /// <summary>
        /// The value of a response whose content the user has given.
        /// </summary>
        public const string Captured = "Captured";
        /// <summary>
        /// The value of a response whose content only the server holds; the field treats it as
        /// answered.
        /// </summary>
        private const string NoChange = "No Change";
        private readonly bool isPhoto;
        private readonly Button chooseButton = new Button { Content = "Choose file...", HorizontalAlignment = HorizontalAlignment.Left };
        /// <summary>
        /// Hidden until RefreshControl finds No Change on a photo response.
        /// </summary>
        private readonly Button downloadButton = new Button { Content = "Show image", HorizontalAlignment = HorizontalAlignment.Left, Visibility = Visibility.Collapsed };
        private readonly Image preview = new Image { MaxHeight = 200, HorizontalAlignment = HorizontalAlignment.Left };
        private readonly TextBlock status = new TextBlock();

        public FileField(VMEntry entry, ResponseDataViewModel response, bool isEditable, bool isPhoto)
            : base(entry, response, isEditable)
        {
            this.isPhoto = isPhoto;
            chooseButton.Click += (s, e) => ChooseFile();
            downloadButton.Click += (s, e) => RequestDownload();
            StackPanel view = new StackPanel();
            view.Children.Add(chooseButton);
            view.Children.Add(status);
            view.Children.Add(downloadButton);
            view.Children.Add(preview);
            SetFieldControl(chooseButton, view);
            RefreshControl();
        }

        private void ChooseFile()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = isPhoto ? "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif" : "All files|*.*"
            };
            // A cancelled dialog or a missing response leaves everything unchanged.
            if (dialog.ShowDialog() != true || ResponseData == null)
                return;
            // The whole file is read into memory and encoded at once, so its size sets the memory
            // used.
            string base64 = Convert.ToBase64String(File.ReadAllBytes(dialog.FileName));
            // The same new GUID goes into both content GUID properties and the chunk object, tying
            // the chunks to this response.
            string contentGUID = Guid.NewGuid().ToString();
            ResponseData.RespDataContentGUID = contentGUID;
            ResponseData.RespDataContentGUIDTemp = contentGUID;
            ResponseData.RespDataChunkObj = new PhotoFieldModel
            {
                ImageChunks = ImageProcessor.SplitImageToChunks(base64),
                EntryID = ResponseData.RespDataEntryID,
                ImageBase64String = base64,
                ContentGUID = contentGUID
            };
            // Captured replaces any earlier value, including No Change, so the server image is no
            // longer offered for download.
            ResponseData.RespDataValue = Captured;
            RefreshControl();
            // Saved here at once, before OnFieldChanged.
            ResponseDataViewModel.SaveResponses(new List<ResponseDataViewModel> { ResponseData });
            OnFieldChanged();
        }

        private void RequestDownload()
        {
            // Extras with indexes 0 and 2 give "0,2"; with no extras the string is empty, which
            // requests all images.
            ImageDownloadEventArgs args = new ImageDownloadEventArgs(ImageDownloadEvent)
            {
                ImageID = ResponseData.RespDataSysValueID,
                ImageIndexes = string.Join(",", ResponseData.ResponseDataExtras.Select(x => x.RespExtraIndex)),
                ImageDownloadCallBack = ShowImages
            };
            // Raised as a routed event, so a handler above the field in the tree performs the
            // download and calls ShowImages.
            RaiseEvent(args);
        }

        private void ShowImages(Hashtable images)
        {
            // A null or empty result leaves the current preview as it is.
            if (images == null || images.Count == 0)
                return;
            // The callback may run off the UI thread, so the image is set through the Dispatcher.
            // Hashtable order is unspecified, so when several images come back, any one of them
            // may be shown.
            Dispatcher.BeginInvoke(new Action(() => preview.Source = ToImage(images.Values.Cast<object>().First().ToString())));
        }

        public override void RefreshControl()
        {
            string value = ResponseData != null ? ResponseData.RespDataValue : string.Empty;
            bool hasLocal = ResponseData != null && ResponseData.RespDataChunkObj != null;
            // Both a local capture and a server-held image show the status "Captured".
            status.Text = value == Captured || value == NoChange ? Captured : string.Empty;
            downloadButton.Visibility = isPhoto && value == NoChange ? Visibility.Visible : Visibility.Collapsed;
            // The preview is updated only when local content exists; otherwise the image already
            // shown stays.
            if (isPhoto && hasLocal)
                preview.Source = ToImage(ResponseData.RespDataChunkObj.ImageBase64String);
        }

        protected override bool IsEmpty()
        {
            // Filled means there is a content GUID from a local capture, or the server holds the
            // content.
            return ResponseData == null || (string.IsNullOrEmpty(ResponseData.RespDataContentGUID) && ResponseData.RespDataValue != NoChange);
        }

        /// <summary>
        /// The image in base64 data, or null when it is no image.
        /// </summary>
        internal static BitmapImage ToImage(string base64)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image does not depend on
                // the MemoryStream afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(Convert.FromBase64String(base64));
                image.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                // Invalid base64 or undecodable image data gives null, which clears the preview
                // where it is assigned.
                return null;
            }
        }
    }
}

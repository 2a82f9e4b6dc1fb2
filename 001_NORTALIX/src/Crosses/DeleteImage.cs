using Xamarin.Forms;

namespace NORTALIX.Crosses
{
    /// <summary>
    /// The delete button over a photo: it shows the image at ImageUrl, and its CommandParameter
    /// tells which photo it deletes.
    /// </summary>
    public class DeleteImage : Button
    {
        public string ImageUrl
        {
            get { return (ImageSource as FileImageSource)?.File; }
            set { ImageSource = value; }
        }
    }
}

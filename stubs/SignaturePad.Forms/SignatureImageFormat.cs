// Stands in for SignaturePad.Forms.SignatureImageFormat of the SignaturePad.Forms package.
namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png
    }
}

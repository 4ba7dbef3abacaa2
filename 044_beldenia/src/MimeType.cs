/// <summary>
/// Content types, with text values numbered in the tens and image values in the twenties.
/// </summary>
public enum MimeType {
    TextPlain = 10,
    TextRichtext = 11,
    TextRtf = 12,

    ImageBmp = 20,
    ImageGif = 21,
    ImagePng = 22,
    ImageJpeg = 23,
    ImageTiff = 24,
}

using System;

/// <summary>
/// Thrown to abandon processing of the current photo; the message is the only detail carried.
/// </summary>
internal class Fail : Exception
{
    public Fail(string message) : base(message) { }
}

/// <summary>
/// Decoded photo: pixels are a BGR buffer of W by H pixels.
/// Orientation is kept only for diagnostics.
/// </summary>
internal class Photo
{
    public int W;
    public int H;
    public byte[] Bgr;
    public int Orientation;
}

/// <summary>
/// Found must be checked before reading P, which holds four x,y pairs, eight values in all.
/// </summary>
internal class Corners
{
    public bool Found;
    /// <summary>4 screen corners, photo pixels, order TL,TR,BR,BL.</summary>
    public double[] P = new double[8];
    public System.Collections.Generic.List<string> Warnings = new System.Collections.Generic.List<string>();
}

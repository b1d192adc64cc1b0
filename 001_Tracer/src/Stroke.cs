using System.Collections.Generic;

/// <summary>
/// One physical stroke after the junction heuristic: a polyline in source
/// image coordinates plus a measured width proxy.
/// </summary>
internal class Stroke
{
    public List<double[]> Points;   // {x,y} image coords, in order
    public List<int> Px;            // skeleton pixel indices (diagnostics)
    public bool Closed;
    public bool Dot;
    /// <summary>
    /// Doubling the mean distance turns a half width into a full stroke width, so a mean of 1.5
    /// gives 3.
    /// </summary>
    public double Width;            // 2 * mean(dist-to-background)
    public double Len;
    public string Color;            // assigned later
}

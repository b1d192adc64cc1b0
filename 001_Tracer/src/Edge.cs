using System.Collections.Generic;

/// <summary>
/// A skeleton edge: an ordered chain of skeleton pixels whose two ends touch
/// distinct branch/endpoint nodes. A = lower node id, B = higher node id.
/// An edge whose A == B is a loop (a closed curve with no crossing on it).
/// </summary>
internal class Edge
{
    /// <summary>
    /// Minus one marks an end not yet joined to a node.
    /// </summary>
    public int A = -1;
    public int B = -1;
    public List<int> Px;      // pixel indices, A-end first
    /// <summary>
    /// Dead edges stay in the list but are ignored.
    /// </summary>
    public bool Dead;
    public double Len;
}

/// <summary>A growable circular int queue for BFS.</summary>
internal class IntQueue
{
    /// <summary>
    /// Length starts at 4096 and only doubles, so it stays a power of two and "&amp; (Length - 1)"
    /// wraps indices like a modulo.
    /// </summary>
    private int[] buf = new int[4096];
    private int head;
    private int count;

    public int Count { get { return count; } }
    public void Clear() { head = 0; count = 0; }
    public void Push(int v)
    {
        if (count == buf.Length)
        {
            int[] nb = new int[buf.Length * 2];
            // Unwraps items in queue order so the oldest lands at index 0; with head 4090 of 4096,
            // buf[4090] becomes nb[0].
            for (int i = 0; i < count; i++) nb[i] = buf[(head + i) & (buf.Length - 1)];
            buf = nb; head = 0;
        }
        buf[(head + count) & (buf.Length - 1)] = v;
        count++;
    }
    public int Pop()
    {
        int v = buf[head];
        head = (head + 1) & (buf.Length - 1);
        count--;
        return v;
    }
}

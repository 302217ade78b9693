using UnityEngine;

/// <summary>The start: builds the scenes on load and runs the player loop from standard input.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}

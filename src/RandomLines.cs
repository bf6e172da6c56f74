using UnityEngine;
using Vectrosity;
/// <summary>
/// Example script showing usage of Vectrosity
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class RandomLines : MonoBehaviour
{

    public float lineWidth = 2.0f;
    public int numberOfPoints = 50;

    void Start()
    {
        // The points are screen-space pixel positions picked inside the current screen size.
        Vector2[] points = new Vector2[numberOfPoints];
        int j = 0;
        // Put random numbers in points array
        foreach (Vector2 i in points)
        {
            points[j] = new Vector2(Random.Range(0, Screen.width), Random.Range(0, Screen.height));
            j++;
        }

        // Make random colors array
        j = 0;
        // There is one color per entry, sized numberOfPoints - 1 to match the widths array below.
        Color[] colors = new Color[numberOfPoints - 1];
        foreach (Color i in colors)
        {
            colors[j] = new Color(Random.value, Random.value, Random.value);
            j++;
        }

        float[] widths = new float[numberOfPoints - 1];
        for (int i = 0; i < widths.Length; i++)
        {
            widths[i] = Random.value * lineWidth;
        }

        // Make a line from the random points and colors, using this object's material, lineWidth wide
        VectorLine line1 = new VectorLine("Custom Line", points, colors, renderer.material, lineWidth);
        // Use a custom set of line widths that's as wide as the line segments, instead of a single width
        line1.SetWidths(widths);
        // Vectrosity's SetTextureScale repeats the texture by segment length instead of stretching
        // it across each segment.
        line1.SetTextureScale(1.0f);    // So the dash scale doesn't vary
        line1.Draw();

        // Make square, unconnected, unbroken lines using the first index for texture scaling, with Unity's line material,
        // default 1.0f wide
        VectorLine line2 = new VectorLine("Square", new Vector2[16], null, 1.0f);
        // Make a square that starts at screen position 300, 200, is 100 pixels wide and 100 pixels high
        line2.MakeRect(new Rect(300, 200, 100, 100), 0);
        // Make a bigger square using the remaining line segments
        line2.MakeRect(new Rect(500, 400, 300, 300), 8);
        line2.Draw();


        // Make a discrete curve, 3.0f wide, from two sets of four input points.
        int curviness = 20;            // Number of points in between control points
        int numLines = 2;
        // With curviness 20 and numLines 2, this gives 80 points. The first MakeCurve writes from
        // index 0 and the second from index 40.
        int totalNumPoints = curviness * 2 * numLines;
        VectorLine line3 = new VectorLine("Curve", new Vector2[totalNumPoints], null, 3.0f, LineType.Discrete);
        // Make it red from the middle of the curve onward, 
        Color[] curveColors = new Color[curviness * numLines];
        Color red = new Color(1, 0, 0);
        Color green = new Color(0, 1, 0);
        j = 0;
        foreach (Color i in curveColors)
        {
            // Entries from index curviness onward get (1,0,0), and the earlier entries get
            // (0,1,0).
            if (j > curviness - 1)
                curveColors[j] = red;
            else
                curveColors[j] = green;
            j++;
        }

        line3.SetColors(curveColors);
        line3.MakeCurve(new Vector2[] { new Vector2(300, 200), new Vector2(500, 400), new Vector2(400, 300), new Vector2(100, 100) }, curviness, 0);
        line3.MakeCurve(new Vector2[] { new Vector2(500, 400), new Vector2(700, 600), new Vector2(600, 500), new Vector2(300, 300) }, curviness, curviness * numLines);
        line3.Draw(); 
    }
}

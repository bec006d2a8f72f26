/// <summary>
/// Plain pair of double X and Y coordinates.
/// </summary>
public class TilePoint {
    public TilePoint(double x1, double y1) {
        this.X = x1;
        this.Y = y1;
    }

    public double X { get; set; }

    public double Y { get; set; }
} 

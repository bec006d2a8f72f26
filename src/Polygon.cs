/*
 * An axis-aligned box in west, south, east, north order that it can turn into a closed five-point
 * ring.
 */
using System.Collections.Generic;

public class Polygon {

    public Polygon(double west, double south, double east, double north) {
        this.West = west;
        this.South = south;
        this.East = east;
        this.North = north;
    }

    /// <summary>
    /// Reads indexes 0 to 3 as west, south, east and north; a list with fewer than four elements
    /// throws.
    /// </summary>
    public Polygon(IList<double> bbox) {
        this.West = bbox[0];
        this.South = bbox[1];
        this.East = bbox[2];
        this.North = bbox[3];
    }


    public double West { get; set; }


    public double South { get; set; }

    public double East { get; set; }

    public double North { get; set; }

    /// <summary>
    /// The ring runs south-west, north-west, north-east, south-east, then repeats the first point
    /// to close it; each point is an [x, y] pair.
    /// </summary>
    public List<List<double>> GetCoordinates() {
        var bbox = new List<double> { this.West, this.South, this.East, this.North };
        var polygon = new List<List<double>>{
            new List<double>{ bbox[0], bbox[1] },
            new List<double>{ bbox[0], bbox[3] },
            new List<double>{ bbox[2], bbox[3] },
            new List<double>{ bbox[2], bbox[1] },
            new List<double>{ bbox[0], bbox[1] }
        };

        return polygon;
    }
}

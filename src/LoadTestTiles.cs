/*
 * Start runs as a coroutine and starts mesh generation for each of the generator's test tiles, one
 * after another.
 */
using Gamelogic;
using System.Linq;
using System.Collections;
using DrasaNia;

public class LoadTestTiles: GLMonoBehaviour
{
    public IEnumerator Start()
    {
        var generator = GetComponent<MeshBuildingGenerator>();

        // The Select is lazy, so each StartCoroutine runs only when Unity advances this
        // enumerator. Each yielded Coroutine is waited on before the next tile starts.
        return (from tile in generator.testTiles
                select StartCoroutine(generator.GenerateMeshWithData(tile.name, null, false))).GetEnumerator();
    }

}

// Stand-in for the Gamelogic Extensions library's generators: something that makes values one by one.
namespace Gamelogic
{
    public interface IGenerator
    {
        object Next();
    }

    public interface IGenerator<out T>
    {
        T Next();
    }
}

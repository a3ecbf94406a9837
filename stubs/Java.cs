// Stand-in de l'interop Java de .NET pour Android : ici, les objets Java de l'app sont de simples objets .NET.

namespace Java.Lang
{
    public class Object
    {
    }

    public class String(string value) : Object
    {
        public override string ToString() => value;
    }

    public class Class(System.Type type)
    {
        public System.Type Type => type;

        public static Class FromType(System.Type type) => new(type);
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Interop
{
    public class ExportAttribute(string name) : Attribute
    {
    }
}

// L'app n'appelle rien de Java.Util ; ce type interne fait seulement exister l'espace de noms pour son « global using »
namespace Java.Util
{
    static class Namespace
    {
    }
}

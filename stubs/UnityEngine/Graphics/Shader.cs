// Stand-in for UnityEngine.Shader (engine stand-in; only the members the game calls): a shader known by its name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        Shader(string name) { this.name = name; }

        // The same Shader object for the same name; what it draws is looked up by name when a material is blitted (HiddenShaders).
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (known)
            {
                if (!known.TryGetValue(name, out var shader) || shader == null) known[name] = shader = new Shader(name);
                return shader;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ELTENOR.Library {
  /// <summary>
  /// Specifying how to get the correct assembly when deserializing
  /// https://stackoverflow.com/questions/1352353/how-to-tell-binaryformatter-based-class-about-new-namespace
  /// </summary>
  internal sealed class SearchLoadedAssembliesBinder : SerializationBinder {
    /// <summary>
    /// Due to the concurrent nature, there's a chance a new assembly might be around.
    /// but also, we'll cache all the assemblies, so, it's safe
    /// </summary>
    Dictionary<string, Assembly> AssemblyMap { get; } = new Dictionary<string, Assembly>();

    public void Update() {
      AppDomain.CurrentDomain.GetAssemblies()
        .ForEach(a => {
          string s = a.GetName().FullName;

          // probably no sense overwriting a key, but who knows what the internals
          // do at design-time...?
          if((AssemblyMap.ContainsKey(s))) {
            return;
          }

          AssemblyMap[s] = a;
        });
    }

    Assembly AssemblyResolver(AssemblyName an) {
      return AssemblyMap.FindValue(an.FullName);
    }

    public override void BindToName(Type serializedType, out string assemblyName, out string typeName) {
      // The map is filled lazily on first use rather than in the constructor.
      if(AssemblyMap.Count == 0) {
        Update();
      }

      base.BindToName(serializedType, out assemblyName, out typeName);
    }

    public override Type BindToType(string assemblyName, string typeName) {
      string assemblyFullName = string.Format("{0}, {1}", typeName, assemblyName);

      if(AssemblyMap.Count == 0) {
        Update();
      }

      // Type lookup only resolves assemblies through the cached map, so an assembly loaded after
      // the last Update is invisible until the map is refreshed.
      var type = Type.GetType(assemblyFullName, AssemblyResolver, null);

      if(type != null) {
        return type;
      }

      //-- since we didn't find the assembly, see if a new one is available
      Update();

      type = Type.GetType(assemblyFullName, AssemblyResolver, null);

      return type;
    }
  }

  public class BinaryFileBlockListConverter<T> : BaseFileBlockListConverter<T> {
    SearchLoadedAssembliesBinder Binder {
      get;
    }

    IFormatter Serializer {
      get;
    }

    public BinaryFileBlockListConverter() {
      Binder = new SearchLoadedAssembliesBinder();

      // One formatter and binder are shared by every Serialize and Deserialize call of this
      // converter, so the assembly cache persists across blocks.
      Serializer = new BinaryFormatter() {
        Binder = Binder
      };
    }
    protected override void Serialize(Stream stream, object data) {
      Serializer.Serialize(stream, data);
    }

    protected override object Deserialize(Stream stream) {
      return Serializer.Deserialize(stream);
    }
  }
}

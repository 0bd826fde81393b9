// Stand-in for MiniJSON: Json.Serialize, handed on to System.Text.Json.
using System.Text.Json;

namespace MiniJSON {
  public static class Json {
    /// <summary>
    /// Compact JSON of lists, dictionaries and plain values, e.g. [{"hash":"a1"}].
    /// </summary>
    public static string Serialize( object obj ) {
      return JsonSerializer.Serialize( obj );
    }
  }
}

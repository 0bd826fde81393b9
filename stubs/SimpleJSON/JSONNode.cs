// Stand-in for SimpleJSON: JSON.Parse and the JSONNode reads, handed on to System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON {
  public static class JSON {
    public static JSONNode Parse( string aJSON ) {
      return new JSONNode( JsonNode.Parse( aJSON ) );
    }
  }

  /// <summary>
  /// A value of a parsed JSON text. A missing key gives an empty node (null, "null" as text, false).
  /// </summary>
  public class JSONNode {
    readonly JsonNode node;

    internal JSONNode( JsonNode node ) {
      this.node = node;
    }

    public JSONNode this[string aKey] {
      get { return new JSONNode( ( node as JsonObject )?[aKey] ); }
    }

    /// <summary>
    /// The unquoted value of a string; numbers and booleans as written; "" for objects and arrays.
    /// </summary>
    public string Value {
      get {
        JsonValue v = node as JsonValue;
        if( v == null ) return "";
        return v.TryGetValue( out string s ) ? s : v.ToJsonString();
      }
    }

    /// <summary>
    /// true, "true" or any other non-empty value reads as true; false, "false", empty or missing as false.
    /// </summary>
    public bool AsBool {
      get { return bool.TryParse( Value, out bool b ) ? b : Value != ""; }
    }

    /// <summary>
    /// Compact JSON text of the node.
    /// </summary>
    public override string ToString() {
      return node == null ? "null" : node.ToJsonString();
    }

    public static implicit operator string( JSONNode d ) {
      return d?.node == null ? null : d.Value;
    }
  }
}

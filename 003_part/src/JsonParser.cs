using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class FieldNotFoundException : System.Exception {
	private string _field;
	public override string Message {
		get { return base.Message + " Invalid field specified: " + _field; }
	}
}

public class JsonNode {
	// Token could be a JObject or a JArray
	private JToken _jtoken;
	private ArrayList _list;

	// Get keys of fields
	private ArrayList _keys;

	// Make a new JSONObject
	public JsonNode () {
		_jtoken = new JObject();
	}

	// Make a new JSONObject of a particular type: STRING, OBJECT, ARRAY
	// It's probably better to parse a raw JSON string or make an empty object
	// And add to that using the Add, AddField methods
	public JsonNode(JTokenType type) {
		if (type == JTokenType.Array) {
			_jtoken = new JArray();
		} else if (type == JTokenType.String) {
			// A string node starts as an empty string value, not as a JSON null.
			_jtoken = new JValue("");
		} else {
			_jtoken = new JObject();
		}
	}

	// Make a new JSONObject from a raw JSON-formatted string
	public JsonNode(string jsonText) {
		// Parsing goes through JObject, so the text must hold an object at the top level; array or
		// bare-value text is rejected by the parser.
		_jtoken = JObject.Parse(jsonText);
	}
	
	// Make a new JSONObject from a JToken
	public JsonNode(JToken j) {
		if (j is JContainer) {
			_jtoken = j as JContainer;
		} else {
			_jtoken = j as JValue;
		}
	}
	
	// --------------------------
	// Get the fields from values
	// --------------------------

	public string str {
		get { return _jtoken.Value<string>(); }
		set { _jtoken = new JValue(value); }
	}
	
	public bool b {
		get { return _jtoken.Value<bool>(); }
	}
	
	// A null value returns the default value
	public int i {
		get { 
			// A JSON null reads as 0 here instead of going through the conversion. The other typed
			// getters have no such guard.
			if (_jtoken.Type == JTokenType.Null)
				return default (int);
			return _jtoken.Value<int>(); 
		}
	}
	
	public double n {
		get { return _jtoken.Value<double>(); }
	}
	
	public float f {
		get { return _jtoken.Value<float>(); }
	}
	
	public double d {
		get { return _jtoken.Value<double>(); }
	}
	
	public long l {
		get { return _jtoken.Value<long>(); }
	}
	
	public uint u {
		get { return _jtoken.Value<uint>(); }
	}
	
	// ---------
	// Make JSON
	// ---------
	
	// Make a new JSONObject that is an ARRAY
	public static JsonNode arr {
		get { return new JsonNode(new JArray()); }
	}

	// Make a new JSONObject that is a JSONObject
	public static JsonNode obj {
		get { return new JsonNode(); }
	}

	// -------------------
	// Get things from JSON
	// -------------------
    
	// The Type of JSON
	public JTokenType type {
		get {
			if (_jtoken != null) {
				return _jtoken.Type;
			}
            return _jtoken.Type;
		}
	}
	
	// list and keys are very similar, one stores the keys, the other stores the data
	public ArrayList list {
		get { 
			// Children are wrapped once and cached. Add and AddField reset the cache so the next
			// read sees new items. Value tokens give an empty list.
			if (_list == null) {
				_list = new ArrayList();
				if (_jtoken is JArray) {
					foreach (JToken token in _jtoken as JArray) {
						_list.Add(new JsonNode(token));
					}
				} else if (_jtoken is JObject) {
					foreach (KeyValuePair<string, JToken> keyval in _jtoken as JObject) {
						_list.Add(new JsonNode(keyval.Value));
					}
				}
			}
			return _list;
		}
	}
	
	// A list of keys in this object
	public ArrayList keys {
		get {
			if (_keys == null) {
				_keys = new ArrayList();
				// Only valid on objects; the cast gives null for arrays and values.
				foreach(KeyValuePair<string, JToken> keyVal in _jtoken as JObject) {
					_keys.Add(keyVal.Key);
				}
			}
			return _keys;
		}
	}
	
	// Get a field by index
	public JsonNode this[int index] {
		// Each access wraps the child in a new JsonNode, so cached lists are not shared between
		// calls.
		get { return new JsonNode(_jtoken[index]); }
	}

	// Get a field by string
	public JsonNode this[string index] {
		get { return GetNullableField(index); }
	}
	
	// Get a field by name, or null if it's not found
	public JsonNode GetField(string s) {
		return GetNullableField(s);
    }
	
	public JsonNode GetNullableField(string s) {
		var jo = _jtoken as JObject;
		JToken tok;
		// A missing name, an empty or null name, or a node that is not an object all give null
		// instead of throwing.
		if (jo != null && !string.IsNullOrEmpty(s) && jo.TryGetValue(s, out tok))
			return new JsonNode(tok);
		return null;
	}

	// Add to a JSON array
	public void Add(JsonNode j) {
		// Clear the keys and data
		_keys = _list = null;
		
		var jarr = _jtoken as JArray;
		if (j._jtoken != null) {
			jarr.Add(j._jtoken);
		} else {
			jarr.Add(j._jtoken);
		}
	}
	
	// Add a field to an object with a value
	public void AddField(string n, object o) {
		// Reset both caches first, so list and keys are rebuilt from the token on the next read.
		_keys = _list = null;
		
		var jobj = (JObject)_jtoken;
		// JObject rejects a second property with a name it already holds, so adding an existing
		// field throws rather than overwriting it.
		jobj.Add (new JProperty (n, o));
	}

	public void AddField(string n, JsonNode j) {
		_keys = _list = null;
		
		var jobj = (JObject)_jtoken;
		jobj.Add (new JProperty (n, j._jtoken));
	}

	// Checks to see if an object has that field
	public bool HasField(string s) {
		var jo = _jtoken as JObject;
		JToken tok;
		return jo.TryGetValue(s, out tok);
	}
	
	// Checks to see if an object has that field with a non-null value
	public bool HasFieldValue(string s) {
		var jo = _jtoken as JObject;
		JToken tok;
		// A field that is present but set to JSON null counts as missing here, unlike HasField.
		return (jo.TryGetValue(s, out tok) && tok.Type != JTokenType.Null);
	}
	
	// Return the JSON as text
	public string print() {
		return _jtoken.ToString();
	}

	public override string ToString() {
		return _jtoken.ToString();
	}
	
	public class Type {
		public static JTokenType NULL = JTokenType.Null;
		public static JTokenType STRING = JTokenType.String;
		public static JTokenType OBJECT = JTokenType.Object;
		public static JTokenType INTEGER = JTokenType.Integer;
		public static JTokenType FLOAT = JTokenType.Float;
		public static JTokenType ARRAY = JTokenType.Array;
	}
}

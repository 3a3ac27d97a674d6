/*
 * Maps objects to and from Hashtable and ArrayList JSON trees by reflection, limited to public
 * properties and fields marked with JSONAttribute. ToJSON builds a Hashtable from those members
 * through UnMap, recursing into nested classes and List<> elements. FromJSON walks the same
 * members, properties first and then fields, and fills them from an IDictionary, creating nested
 * objects and list items with their parameterless constructors. JSONList wraps a list of entities
 * under a single "list" key.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;


/// <summary>
/// Carries no data. Mapping checks for it by exact type match, so an attribute derived from it
/// would not include a member.
/// </summary>
public class JSONAttribute : System.Attribute
{
    public JSONAttribute ()
    {
    }
}

/// <summary>
/// Lets a List&lt;T&gt; be stored or parsed as one JSON object, with its items under the "list"
/// key.
/// </summary>
public class JSONList<T> : IJSONEncodable, IJSONEntity where T : class, IJSONEntity, IJSONEncodable, new()
{
    public List<T> data = new List<T> ();
    public JSONList ()
    {
    }

    #region IJSONEntity implementation

    public void PopulateFromJSON (JSONWrapper json)
    {
        // Earlier items are cleared before parsing, so they do not survive a repopulate.
        data.Clear ();
        json.Get<T> ("list", ref data); 
    }

    #endregion


    public string ConvertToJSON ()
    {
        JSONWrapper list = new JSONWrapper ();
        list.Put<T> ("list", data);
        return list.ConvertToJSON (); 
    }
}

public class JSONMapper
{

    static Dictionary<string,int> classFields;
    static Dictionary<string,int> prop_cache_required;
    static Dictionary<string,int> prop_cache_ignore;

    /// <summary>
    /// Adds one member to target according to its declared type. A null value adds nothing, an enum
    /// is written as its name string, a List&lt;&gt; becomes an ArrayList of per-element ToJSON
    /// tables, and any other class except string becomes a nested Hashtable. The remaining types
    /// are matched by lowercased CLR name, so only string, Int32 and Single are written; bool,
    /// double, long and generic types other than List&lt;&gt; are left out.
    /// </summary>
    static void UnMap (Hashtable target, object item, object fieldValue, string fieldName, Type fieldType)
    {
        
        if (fieldValue == null)
            return;
        if (fieldType.IsEnum) {
            target.Add (fieldName, fieldValue.ToString ());
            return;
        }
        if (fieldType.IsGenericType) {
           
            if (fieldType.GetGenericTypeDefinition () == typeof(List<>)) {
                
                ArrayList items = new ArrayList ();
                // Each element goes through ToJSON, so only the members marked on the element type
                // are written.
                foreach (object o in (fieldValue as ICollection)) {
                    items.Add (ToJSON (o));
                }
                target.Add (fieldName, items);
            }
        }
        else if (fieldType.IsClass && fieldType != typeof(string)) {
            target.Add (fieldName, ToJSON (fieldValue));
        }
        else {
            
            switch (fieldType.Name.ToLower ()) {
            case "string":
                target.Add (fieldName, (string)fieldValue);
                break;
            case "int32":
            case "int":
                target.Add (fieldName, (int)fieldValue);
                break;
            case "float":
            case "single":
                target.Add (fieldName, (float)fieldValue);
                break;
            }
        }
    }

    /// <summary>
    /// Fills the marked members of item in place and returns at once when json is null, which
    /// leaves a freshly constructed nested instance at its defaults. The property and field blocks
    /// apply the same rules, so keep them in step.
    /// </summary>
    public static void FromJSON (IDictionary json, object item)
    {
        if (json == null)
            return;
        // Get the write delegates for the object.
        {
            PropertyInfo[] properties = item.GetType ().GetProperties ();
            foreach (var propInfo in properties) {
                bool isIncluded = false;
                foreach (var attr in propInfo.GetCustomAttributes(true)) {
                    if (attr.GetType() == typeof(JSONAttribute)) {
                        isIncluded = true;
                        break;
                    }
                }
                if (!isIncluded)
                    continue;
                
                // A marked member whose key is absent is set to null rather than kept, so partial
                // JSON clears the members it does not mention.
                if (!json.Contains (propInfo.Name)) {
                    propInfo.SetValue (item, null, null);
                    continue;
                }

                // Of the generic types, only List<> is handled; any other generic member is left
                // unchanged.
                if (propInfo.PropertyType.IsGenericType) {
                    Debug.Log ("generic found" +(propInfo.PropertyType.GetGenericTypeDefinition ()));
                    if (propInfo.PropertyType.GetGenericTypeDefinition () == typeof(List<>)) {
                        // The value must be an ArrayList of dictionaries. Each element becomes a
                        // new instance of the list's item type, which needs a public parameterless
                        // constructor.
                        IList list = Activator.CreateInstance (propInfo.PropertyType) as IList;
                        foreach (object o in (json[propInfo.Name] as ArrayList)) {
                            object new_object = Activator.CreateInstance (propInfo.PropertyType.GetGenericArguments () [0]);
                            FromJSON (o as IDictionary, new_object);
                            list.Add (new_object);

                        }
                        propInfo.SetValue (item, list, null);
                    }
                }
                else if (propInfo.PropertyType.IsClass && propInfo.PropertyType != typeof(string)) {
                    // A nested class member is always replaced by a new instance rather than
                    // filled in place.
                    object new_item = Activator.CreateInstance (propInfo.PropertyType);
                    FromJSON (json[propInfo.Name] as IDictionary, new_item);
                    propInfo.SetValue (item, new_item, null);
                }
                else {
                    // Values are cast by unboxing, so the dictionary must hold exactly a boxed
                    // string, int or float; for example, a double stored for a float member throws
                    // InvalidCastException. Other primitives, such as bool, are not read.
                    switch (propInfo.PropertyType.Name.ToLower ()) {
                    case "string":
                        propInfo.SetValue (item, (string)json[propInfo.Name], null);
                        break;
                    case "int32":
                    case "int":
                        propInfo.SetValue (item, (int)json[propInfo.Name], null);
                        break;
                    case "float":
                    case "single":
                        propInfo.SetValue (item, (float)json[propInfo.Name], null);
                        break;
                    }
                }
            }
        }
        {
            // Fields are processed after properties, using the same rules.
            FieldInfo[] fields = item.GetType ().GetFields ();
            foreach (var fieldInfo in fields) {
                bool isIncluded = false;
                foreach (var attr in fieldInfo.GetCustomAttributes(true)) {
                    if (attr.GetType() == typeof(JSONAttribute)) {
                        isIncluded = true;
                        break;
                    }
                }
                if (!isIncluded)
                    continue;
            
                if (!json.Contains (fieldInfo.Name)) {
                    fieldInfo.SetValue (item, null);
                    continue;
                }

                if (fieldInfo.FieldType.IsGenericType) {
                    Debug.Log ("generic found" +(fieldInfo.FieldType.GetGenericTypeDefinition ()));
                    if (fieldInfo.FieldType.GetGenericTypeDefinition () == typeof(List<>)) {
                        IList list = Activator.CreateInstance (fieldInfo.FieldType) as IList;
                        foreach (object o in (json[fieldInfo.Name] as ArrayList)) {
                            object new_object = Activator.CreateInstance (fieldInfo.FieldType.GetGenericArguments () [0]);
                            FromJSON (o as IDictionary, new_object);
                            list.Add (new_object);

                        }
                        fieldInfo.SetValue (item, list);
                    }
                }
                else if (fieldInfo.FieldType.IsClass && fieldInfo.FieldType != typeof(string)) {
                    object new_item = Activator.CreateInstance (fieldInfo.FieldType);
                    FromJSON (json[fieldInfo.Name] as IDictionary, new_item);
                    fieldInfo.SetValue (item, new_item);
                }
                else {
                    switch (fieldInfo.FieldType.Name.ToLower ()) {
                    case "string":
                        fieldInfo.SetValue (item, (string)json[fieldInfo.Name]);
                        break;
                    case "int32":
                    case "int":
                        fieldInfo.SetValue (item, (int)json[fieldInfo.Name]);
                        break;
                    case "float":
                    case "single":
                        fieldInfo.SetValue (item, (float)json[fieldInfo.Name]);
                        break;
                    }
                }
            }
        }
    }

    public static T FromJSON< T > (IDictionary json) where T : new()
    {
        T lhs = default(T);
        // For a reference type, default(T) is null, so a new T is created and filled. For a value
        // type, default(T) is used as is.
        T item = ((lhs != null) ? default(T) : new T ());
        FromJSON (json, item);
        return item; 
    }

    /// <summary>
    /// Collects properties first and then fields. The break adds each member once, even if it
    /// carries the attribute more than once.
    /// </summary>
    public static Hashtable ToJSON (object item)
    {
        Hashtable jsonHashtable = new Hashtable ();
        foreach (PropertyInfo prop in item.GetType().GetProperties()) {
            foreach (var attr in prop.GetCustomAttributes(true)) {
                if (attr.GetType() == typeof(JSONAttribute)) {
                    UnMap (jsonHashtable, item, prop.GetValue (item, null), prop.Name, prop.PropertyType);
                    break;
                }
            }
        }
        foreach (FieldInfo field in item.GetType().GetFields()) {
            foreach (var attr in field.GetCustomAttributes(true)) {
                if (attr.GetType() == typeof(JSONAttribute)) {
                    UnMap (jsonHashtable, item, field.GetValue (item), field.Name, field.FieldType);
                    break;
                }
            }
        }
        return jsonHashtable;
    }
}

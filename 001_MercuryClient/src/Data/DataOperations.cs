/*
 * Provides list helpers that return a new list instead of changing the one passed in. Items are
 * matched by a public property named exactly Id, found through reflection. Edit and Delete locate
 * their target with Find. The item-based Find reads the item's own Id and then calls the id-based
 * Find.
 */
using KadSchooling.Interfaces;
using System.Text.Json;

namespace MercuryClient.Data;

public class DataOperations<T>
{
    public static IEnumerable<T> Add(T item, IEnumerable<T> currentItems)
    {
        List<T>? newItems = new List<T>();
        // When currentItems is null, the result is an empty list that does not contain the new
        // item.
        if (currentItems != null)
        {
            newItems = currentItems.ToList();
            newItems.Add(item);
        }
        return newItems;
    }


    public static IEnumerable<T> Edit(T item, IEnumerable<T> currentItems)
    {
        var newItems = new List<T>();
        if (currentItems != null)
        {
            newItems = currentItems.ToList();
            var currentItem = Find(item, newItems);
            if(currentItem != null)
            {
                // The item is cloned through a System.Text.Json round trip, so only its
                // serializable public properties survive; a null clone leaves the list unchanged.
                var clonedObj = JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(item));
                if (clonedObj != null)
                {
                    newItems.Remove(currentItem);
                    // The replacement is added at the end, so an edited item moves from its old
                    // position to last.
                    newItems.Add(clonedObj);
                }
            }

        }
        return newItems;
    }
    public static IEnumerable<T> Delete(Object id, IEnumerable<T> currentItems)
    {
        var newItems = new List<T>();
        if (currentItems != null)
        {
            newItems = currentItems.ToList();
            var item = Find(id, currentItems);
            if (item != null)
            {
                newItems.Remove(item);
            }
        }
        return newItems;
    }



    public static T? Find(Object? value, IEnumerable<T> items)
    {
        //This will get the first prop with 'Id' because might be the case that
        //Some objects will not be implementing the IOperation interface directly
        //Reflected way will always work, always
        var props = typeof(T).GetProperties();
        var idPropName = string.Empty;
        
        foreach (var p in props)
        {
            if (p.Name == "Id")
            {
                idPropName = p.Name;
                break;
            }
        }
        var prop = typeof(T).GetProperty(idPropName);
        if (prop == null)
        {
            return default;
        }
        foreach (var i in items)
        {
            var val = prop?.GetValue(i);
            // Equals compares boxed values, so the runtime types must agree: a long Id of 5 does
            // not match an int 5 passed as value.
            if (prop != null && val != null && val.Equals(value))
            {
                return i;

            }
        }

        return default;
    }

    //Shortcut method to find an object
    public static T? Find(T item, IEnumerable<T> items)
    {
        var props = typeof(T).GetProperties();
        foreach (var p in props)
        {
            if (p.Name == "Id")
            {
                var val = p.GetValue(item);
                // An item with a null Id matches nothing and gives default.
                if(val == null) 
                {
                    break;
                }
                return Find(val, items);
            }
        }
        return default;
    }

}

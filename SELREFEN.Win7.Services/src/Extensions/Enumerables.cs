using System.Collections.Generic;
using System.Linq;

namespace SELREFEN.Win7.Services.Extensions
{
    public static class Enumerables
    {        
        /// <summary>
        /// Removes the first equal occurrence of each item to delete, one per entry, so duplicates
        /// in the delete list remove that many copies.
        /// </summary>
        public static void DeleteItems<T>(this List<T> sourceList, IEnumerable<T> itemsToDelete)
        {
            var toDelete = itemsToDelete.ToList();
            
            if (!toDelete.Any())
            {
                return;
            }
            
            sourceList.Remove(toDelete[0]);   
            toDelete.RemoveAt(0);            
            // Recurses once per item, so a very long delete list can overflow the stack.
            DeleteItems(sourceList, toDelete);
        }

        /// <summary>
        /// Removes the first equal occurrence of each item to delete from the caller's collection,
        /// as the List overload does. A sequence that is not a collection cannot be changed and throws.
        /// </summary>
        public static void DeleteItems<T>(this IEnumerable<T> sourceList, IEnumerable<T> itemsToDelete)
        {
            var dList = (ICollection<T>)sourceList;
            foreach (var item in itemsToDelete.ToList())
                dList.Remove(item);
        }
    }
}

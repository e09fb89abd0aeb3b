// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Erweiterungsmethoden für DbSet/IQueryable (Datenbereinigung) und Ersatz für unter .NET Framework 4.8 fehlende Methoden.
    /// </summary>
    public static class EntityFrameworkExtensions
    {
        /// <summary>
        /// Markiert alle Einträge der Tabelle, auf die die Bedingung zutrifft, als gelöscht (wirksam mit SaveChanges) und gibt ihre Anzahl zurück.
        /// Die Bedingung wird im Speicher ausgewertet, da sie den ChangeTracker des Kontexts abfragen darf.
        /// </summary>
        public static int RemoveAll<T>(this DbSet<T> aSet, Func<T, bool> aPredicate) where T : class
        {
            List<T> lToRemove = aSet.ToList().Where(aPredicate).ToList();
            if (lToRemove.Count > 0)
            {
                aSet.RemoveRange(lToRemove);
            }
            return lToRemove.Count;
        }

        /// <summary>
        /// Liefert je Schlüssel nur den ersten Eintrag (Ersatz für Queryable.DistinctBy aus .NET 6, als SQL-übersetzbares GroupBy).
        /// </summary>
        public static IQueryable<TSource> DistinctBy<TSource, TKey>(this IQueryable<TSource> aSource, Expression<Func<TSource, TKey>> aKeySelector)
        {
            return aSource.GroupBy(aKeySelector).Select(g => g.FirstOrDefault());
        }

        /// <summary>
        /// Fügt den Eintrag nur hinzu, wenn der Schlüssel noch fehlt (Ersatz für Dictionary.TryAdd aus .NET Core 2.0).
        /// </summary>
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> aDictionary, TKey aKey, TValue aValue)
        {
            if (aDictionary.ContainsKey(aKey))
            {
                return false;
            }
            aDictionary.Add(aKey, aValue);
            return true;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pairs a value with its probability weight, given as a fraction of 1.
/// </summary>
public class ProportionValue<T> {
 
    public double Proportion { get; set; }
    public T Value { get; set; }
}
 
/// <summary>
/// Makes class above easier to instantiate, by allowing type inference
/// </summary>
public static class ProportionValue {
    static System.Random random = new System.Random();
    public static ProportionValue<T> Create<T>(double proportion, T value) {
        return new ProportionValue<T> { Proportion = proportion, Value = value };
	}
 
    /// <summary>
    /// Chooses value from the collection with specified probabilities
    /// </summary>
    /// <param name="collection">Collection of values with probabilities</param>
            
    public static T ChooseByRandom<T>(this IEnumerable<ProportionValue<T>> collection) {
        // Walks the cumulative ranges. For example, with weights 0.7 and 0.3, a roll of 0.8 skips
        // the first and becomes 0.1, which is under 0.3, so the second value is returned.
        var rnd = random.NextDouble();
        foreach (var item in collection) {
            if (rnd < item.Proportion)
                return item.Value;
            rnd -= item.Proportion;
        }
        // This point is reached only when the weights sum to less than the roll, and the type's
        // default value, null for classes, is then returned.
        Debug.Log("The proportions in the collection do not add up to 1.");
        return default(T);
    }        
}

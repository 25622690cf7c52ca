/*
 * Draws keys at random, weighted by their counts; add sums the counts when a key is added again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LuckyDrawer<T> {
    Dictionary<T, int> samples = new Dictionary<T, int>();

    public void add(T key, int count) {
        if (samples.ContainsKey(key)) {
            count = samples[key]+count;
            samples.Remove(key);
        }
        samples.Add(key, count);
    }


    public T draw() {
        // sign runs from 1 to the total. With A=2 enumerated before B=3, sign 3 passes A with 1
        // left and lands on B. With no samples the loop never runs and the exception is thrown.
        int sign = UnityEngine.Random.Range(1, getTotalCount() + 1);
        foreach (T key in samples.Keys) {
            int count = samples[key];
            sign -= count;
            if (sign <= 0) {
                return key;
            }
        }
        throw new Exception("error sign="+sign);
    }


    int getTotalCount() {
        int i = 0;
        foreach (int s in samples.Values) {
            i += s;
        }
        return i;
    }
}

/*
 * Level-design data assets. A set names a start element, lists its elements and holds limits on
 * consecutive runs and difficulty. Each element holds a required progression from 0 to 2, two
 * lists of other elements named input and inputExclude, a difficulty from 1 to 8 and a repeat cap
 * from 1 to 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class LDElements : ScriptableObject {
    public LDElement startElement;
    public List<LDElement> Elements;
    public int MaxConsecutiveRuns = 4;
    public int MaxDifficulty = 10;
    public int MaxOverDifficulty = 3;
}

public class LDElement : ScriptableObject {
    [Range(0, 2)]
    public int requiredProgression;
    public List<LDElement> input;
    public List<LDElement> inputExclude;
    [Range(1, 8)] public int difficulty = 1;
    [Range(1, 4)] public int maxRepeats = 1;
}

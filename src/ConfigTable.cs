/*
 * A string-keyed dictionary of SingleData values with no added behavior.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigTable : Dictionary<string, SingleData> 
{

    public ConfigTable()
    {

    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wrapper holding the award list, read through FullSerializer because its ranks hold dictionaries.
/// </summary>
[System.Serializable]
public class AwardData
{

	public List<AwardItem> items;
}

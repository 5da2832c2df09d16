using System;

/// <summary>
/// One slide's saved result.
/// </summary>
[Serializable]
public class IOslide {

	public int stars;
}

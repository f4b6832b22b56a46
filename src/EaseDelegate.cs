/// <summary>
/// Delegate shape with four float inputs, named t, b, c and d, and one float result.
/// </summary>
public delegate float EaseDelegate(float t, float b, float c, float d);

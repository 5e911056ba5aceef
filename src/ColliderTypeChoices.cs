/// <summary>
/// Two named choices of collider type: edge or polygon.
/// </summary>
public enum ColliderTypeChoices
{
    Edge_Collider,
    Polygon_Collider
}

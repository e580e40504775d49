/*
 * Tests whether a target falls inside an area-of-effect shape. The shape's numbers live in a small
 * list read through named properties. isPositionInside picks the test by aoeType, widens each
 * bound by the target's radius, and builds the rectangle and cross cases from InRectangle and
 * InDistance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile of shape
/// </summary>
public class ActorFormProfile
{
    private enum ParamType
    {
        VALUE1,
        VALUE2
    }

    public enum AOEType
    {
        SECTOR,
        RECTANGLE,
        CIRCLE,
        RING,
        CROSS
    }
    public AOEType aoeType;
    /// <summary>
    /// Only indices 0 and 1 are used. angle, width and deadZone all share VALUE1, so setting one
    /// changes the others; distance is VALUE2.
    /// </summary>
    private List<float> _params = new List<float>(new float[] { 0f, 0f, 0f });
    public float angle
    {
        get { return _params[(int)ParamType.VALUE1]; }
        set { _params[(int)ParamType.VALUE1] = value; }
    }

    public float width
    {
        get { return _params[(int)ParamType.VALUE1]; }
        set { _params[(int)ParamType.VALUE1] = value; }
    }

    public float distance
    {
        get { return _params[(int)ParamType.VALUE2]; }
        set { _params[(int)ParamType.VALUE2] = value; }
    }

    public float deadZone
    {
        get { return _params[(int)ParamType.VALUE1]; }
        set { _params[(int)ParamType.VALUE1] = value; }
    }

    private static bool InRectangle(
            Vector2 position,
            Vector2 direction,
            Vector2 targetPosition,
            float distance,
            float width,
            float targetRadius)
    {
        // The target must be in the forward half-plane (angle up to 90°), within width/2 of the
        // line along direction, and within distance plus half the target radius of position, so
        // the far end is a circular cap.
        var inScope = Mathf.Abs(Vector2.Angle(direction, targetPosition - position)) <= 90f;
        var inWidth = DungeonUtils.LinePointDist2D(position, position + direction, targetPosition) < width / 2f;
        return inWidth && inScope && InDistance(position, direction, targetPosition, distance + targetRadius / 2f);
    }

    /// <summary>
    /// Positive infinity disables the range check; direction is not used.
    /// </summary>
    private static bool InDistance(
        Vector2 position,
        Vector2 direction,
        Vector2 targetPosition,
        float distance)
    {
        return float.IsPositiveInfinity(distance)
            ? true
            : (targetPosition - position).sqrMagnitude < distance * distance;
    }

    public bool isPositionInside(Vector2 position, Vector2 direction, Vector2 targetPosition, float targetRadius)
    {
        if (aoeType == AOEType.SECTOR)
        {
            var inScope = Mathf.Abs(Vector2.Angle(direction, targetPosition - position)) < angle / 2f;
            var inDistance = InDistance(position, direction, targetPosition, distance + targetRadius);
            // In effect, a sector with angle 60 accepts targets up to 36° off direction (1.2 ×
            // half the angle) and within distance + targetRadius.
            return inDistance && (inScope || Mathf.Abs(Vector2.Angle(direction, targetPosition - position)) < 1.2f * angle / 2f);
            
        }
        if (aoeType == AOEType.RECTANGLE)
        {
            return InRectangle(position, direction, targetPosition, distance, width, targetRadius);
        }
        if (aoeType == AOEType.CROSS)
        {
            // Each arm is a rectangle of length 2 × distance starting distance behind position, so
            // both arms reach distance on either side; the second arm uses the perpendicular (y,
            // -x).
            var newPointLongDirect = position - distance * direction.normalized;

            bool p1 = InRectangle(newPointLongDirect, direction, targetPosition, 2 * distance, width, targetRadius);

            Vector2 perpDir = new Vector2(direction.y, -direction.x);
            var newPointLongPerep = position - distance * perpDir.normalized;

            bool p2 = InRectangle(newPointLongPerep, perpDir, targetPosition, 2 * distance, width, targetRadius);

            return p1 || p2;
        }
        if (aoeType == AOEType.CIRCLE)
        {
            return InDistance(position, direction, targetPosition, distance + targetRadius);
        }
        if (aoeType == AOEType.RING)
        {
            // A ring excludes targets closer than deadZone - targetRadius and keeps those within
            // distance + targetRadius. For example, deadZone 2, distance 5 and radius 0.5 accept
            // targets from 1.5 to 5.5 away from position.
            var inDeadZone = ((targetPosition - position).sqrMagnitude < (deadZone - targetRadius) * (deadZone - targetRadius));
            return !inDeadZone && InDistance(position, direction, targetPosition, distance + targetRadius);
        }
        return false;
    }
}

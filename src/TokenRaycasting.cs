using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the token whose collider a ray from the camera hits first.
/// </summary>
public static class TokenRaycasting
{
	public struct RaycastResult
	{
		public bool hasHit;
		public Token token;
		/// <summary>
		/// Where the ray hit the token's collider.
		/// </summary>
		public Vector3 tokenPt;
	}

	public static RaycastResult RaycastTokenByScreenPoint(List<Token> tokens, Ray ray)
	{
		var result = new RaycastResult();
		float nearest = float.PositiveInfinity;
		foreach (var hit in Physics.RaycastAll(ray, float.PositiveInfinity, -1))
		{
			if (hit.distance >= nearest)
			{
				continue;
			}
			foreach (var token in tokens)
			{
				if (null != token.GetCollider() && token.GetCollider() == hit.collider)
				{
					nearest = hit.distance;
					result.hasHit = true;
					result.token = token;
					result.tokenPt = hit.point;
					break;
				}
			}
		}
		return result;
	}
}

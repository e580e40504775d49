/*
 * A component with empty Start and Update methods and no behaviour.
 */
using UnityEngine;

public class SellItemDialog : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}

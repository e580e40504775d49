/*
 * Stacks up to columnsSize cells vertically under one background sprite. Each cell added widens
 * the sprite to the widest cell seen and grows its height by the cell's height plus spacing.
 */
using UnityEngine;

[RequireComponent(typeof(SimpleSprite))]
public class HeroesGridColumn : MonoBehaviour
{
	private static int columnsSize = 2;
	private static float spacing = 50f;

	private int itemsNum;
	private float currentWidth;
	private SimpleSprite _backgroundSprite;

	private void Awake() {
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.enabled = false;
		_backgroundSprite = GetComponent<SimpleSprite>();
	}

	/// <summary>
	/// Returns true once the column is full. A call on an already full column adds nothing and
	/// returns true, so the caller must start a new column.
	/// </summary>
	public bool AddItem(HeroesGridCell gridElement) {
		if (itemsNum >= columnsSize) {
			return true;
		}
		itemsNum++;
		if (gridElement.GetSize().x > currentWidth) {
			currentWidth = gridElement.GetSize().x;
			_backgroundSprite.width = currentWidth;
		}
		gridElement.transform.parent = transform;
		Vector3 position = new Vector3(0f, _backgroundSprite.height + gridElement.GetSize().y / 2f + spacing);
		gridElement.transform.localPosition = position;
		_backgroundSprite.height = _backgroundSprite.height + gridElement.GetSize().y + spacing;
		// Shifts the column down by half a cell height and one spacing per slot, measured with the
		// current cell's height.
		transform.localPosition = new Vector3(0f, -gridElement.GetSize().y / 2f * columnsSize - spacing * columnsSize, 0f);
		return itemsNum >= columnsSize;
	}
}

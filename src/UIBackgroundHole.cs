/*
 * Builds a sprite mesh shaped as a rectangular frame with an empty middle. The mesh is a 4×4 grid
 * of vertices split by the four border insets, drawn as the eight outer cells of the 3×3 grid. UVs
 * map each vertex proportionally into the sprite's UV rectangle, pulled in by a small texel
 * margin. The drag-and-drop and UI-object interface members only store values or do nothing, so
 * registered delegates are not kept.
 */
using UnityEngine;

public class UIBackgroundHole : PackableSprite, IEZDragDrop, IUIObject {

	public float borderLeft;
	public float borderRight;
	public float borderTop;
	public float borderBottom;
	public float bleedCompensation = 2.0f;
	
	protected override void CalculateVertices( Vector3[] vertices ) 
	{
		// Vertex index is column * 4 + row: columns sit at x = 0, borderLeft, width - borderRight
		// and width, and rows at y = 0, borderBottom, height - borderTop and height.
		for ( int i = 0; i < 4; ++i ) 
		{
			vertices[i + 0].x  = 0;
			vertices[i + 4].x  = borderLeft;
			vertices[i + 8].x  = width - borderRight;
			vertices[i + 12].x = width;
			
			
			int quadStart = i * 4;
			
			vertices[quadStart + 0].y = 0;
			vertices[quadStart + 1].y = borderBottom;
			vertices[quadStart + 2].y = height - borderTop;
			vertices[quadStart + 3].y = height;
		}
	}
	
	protected override void CalculateUVs( Vector3[] vertices, Vector2[] uvs )
	{
		// Skips a zero-area sprite, whose width or height would be a zero divisor below.
		if ( width * height == 0.0f ) 
		{
			return;
		}
		
		// Converts the margin from texels to UV units: 2 texels on a 512-wide texture with a UV
		// width of 0.5 gives about 0.002.
		float bleedX = bleedCompensation / textureSize.x * _uvs.width;
		float bleedY = bleedCompensation / textureSize.y * _uvs.height;
		
		
		float uvX = _uvs.x + bleedX;
		float uvY = _uvs.y + bleedY;
		float uvW = _uvs.width  - bleedX * 2;
		float uvH = _uvs.height - bleedY * 2;
		
		for ( int i = 0; i < _numVertices; ++i ) 
		{
			uvs[i].x = vertices[i].x / width  * uvW + uvX;
			uvs[i].y = vertices[i].y / height * uvH + uvY;
		}
	}
	
	protected override void CalculateTriangles( int[] triangles )
	{
		int t = 0;
		
		int v = 0; // vertex
		
		// With 16 triangles this runs over 9 cells and skips cell 4, the centre, leaving 8 cells
		// and 48 indices.
		for ( int i = 0; i < ( _numTriangles + 2 )/2; ++i ) 
		{
            if ( i != 4 ) 
            {
				// Cells 0 to 8 map to bottom-left vertices 0, 1, 2, 4, 5, 6, 8, 9 and 10; the i /
				// 3 term skips the top row, which starts no cell.
				v = i + i / 3;

				// Each cell is two triangles over v and v + 1 (next row up) and v + 4 and v + 5
				// (next column).
				triangles[t++] = v + 0;
				triangles[t++] = v + 1;
				triangles[t++] = v + 4;
				
				triangles[t++] = v + 4;
				triangles[t++] = v + 1;
				triangles[t++] = v + 5;
			}
		}
	}
	
	protected override void GetMeshParams() 
	{
		_numVertices  = 16;
		_numTriangles = 16;
	}
	
	
	public object Data {
		get;
		set;
	}
	
	public LayerMask DropMask{
		get;
		set;
	}
	
	public bool IsDraggable {
		get;
		set;
	}
	
	public float DragOffset {
		get;
		set;
	}
	
	public EZAnimation.EASING_TYPE CancelDragEasing {
		get;
		set;
	}
	
	public float CancelDragDuration {
		get;
		set;
	}
	
	public bool IsDragging {
		get;
		set;
	}
	
	public GameObject DropTarget {
		get;
		set;
	}
	
	public bool DropHandled {
		get;
		set;
	}
	public void DragUpdatePosition (POINTER_INFO ptr){
	}
	
	public void CancelDrag (){
	}
	
	public void OnEZDragDrop_Internal (EZDragDropParams parms){
	}
	
	public void AddDragDropDelegate (EZDragDropDelegate del){
	}
	
	public void RemoveDragDropDelegate (EZDragDropDelegate del){
	}
	
	public void SetDragDropDelegate (EZDragDropDelegate del){
	}
	
	public void SetDragDropInternalDelegate (EZDragDropHelper.DragDrop_InternalDelegate del){
	}
	
	public void AddDragDropInternalDelegate (EZDragDropHelper.DragDrop_InternalDelegate del){
	}
	
	public void RemoveDragDropInternalDelegate (EZDragDropHelper.DragDrop_InternalDelegate del){
	}
	
	public EZDragDropHelper.DragDrop_InternalDelegate GetDragDropInternalDelegate (){
		return null;
	}
	
	public void OnInput (POINTER_INFO ptr){
	}
	
	public bool controlIsEnabled {
		get;
		set;
	}
	
	public bool DetargetOnDisable {
		get;
		set;
	}
	
	/// <summary>
	/// Reports itself as the control for any pointer, while containment and focus requests are
	/// refused.
	/// </summary>
	public IUIObject GetControl (ref POINTER_INFO ptr){
		return this;
	}
	
	public IUIContainer Container {
		get;
		set;
	}
	
	public bool RequestContainership (IUIContainer cont){
		return false;
	}
	
	public bool GotFocus (){
		return false;
	}
	
	GameObject IUIObject.gameObject {
		get {
			return base.gameObject;
		}
	}
	
	Transform IUIObject.transform {
		get {
			return base.transform;
		}
	}
	
	string IUIObject.name {
		get {
			return base.name;
		}
	}
	
	public void SetInputDelegate (EZInputDelegate del){
	}
	
	public void AddInputDelegate (EZInputDelegate del){
	}
	
	public void RemoveInputDelegate (EZInputDelegate del){
	}
	
	public void SetValueChangedDelegate (EZValueChangedDelegate del){
	}
	
	public void AddValueChangedDelegate (EZValueChangedDelegate del){
	}
	
	public void RemoveValueChangedDelegate (EZValueChangedDelegate del){
	}
}

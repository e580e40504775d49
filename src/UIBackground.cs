/*
 * Stretches a frame made of separate sprites to fill the screen once, at Start. For each edge it
 * subtracts the corner pieces at both ends from the screen size, scales that edge's border sprite
 * to fill the gap, and shifts it so the gap's centre lines up in screen-centred coordinates.
 * Finally the centre sprite is scaled and shifted to fill the space inside the four border
 * thicknesses. Every piece is found by child name, and offsets are added to the authored local
 * positions rather than replacing them.
 */
using UnityEngine;

public class UIBackground : MonoBehaviour {
    private void Start() {
        // fit bottom border
        float horScreenSize     = UIScreen.GetEZWidth();
        float leftCornersWidth  = UnityUtils.FindChild( gameObject, "BL_Corner" ).GetComponent<PackedSprite>().width +
                                  UnityUtils.FindChild( gameObject, "BL_Right" ).GetComponent<PackedSprite>().width;
        float rightCornersWidth = UnityUtils.FindChild( gameObject, "BR_Corner" ).GetComponent<PackedSprite>().width +
                                  UnityUtils.FindChild( gameObject, "BR_Left" ).GetComponent<PackedSprite>().width;
        
        // Example: 960 wide with 100 of left pieces and 60 of right pieces leaves 800, and a
        // 100-wide border sprite then gets scaleX 8.
        float middleWidth = horScreenSize - ( leftCornersWidth + rightCornersWidth );
        float scaleX = middleWidth / UnityUtils.FindChild( gameObject, "BBorder" ).GetComponent<PackedSprite>().width;
        // Left edge of the gap in centred coordinates plus half its width: 100 + 400 - 480 gives
        // an offset of 20.
        float posX = leftCornersWidth + middleWidth / 2 - horScreenSize / 2;
        
        Transform bottomBorder = UnityUtils.FindChild( gameObject, "BBorder" ).transform; 
        bottomBorder.localPosition += new Vector3( posX, 0 );
        bottomBorder.localScale    = new Vector3( scaleX, 1, 1 );
        
        // fit top border
        horScreenSize     = UIScreen.GetEZWidth();
        leftCornersWidth  = UnityUtils.FindChild( gameObject, "TL_Corner" ).GetComponent<PackedSprite>().width +
                            UnityUtils.FindChild( gameObject, "TL_Right" ).GetComponent<PackedSprite>().width;
        rightCornersWidth = UnityUtils.FindChild( gameObject, "TR_Corner" ).GetComponent<PackedSprite>().width +
                            UnityUtils.FindChild( gameObject, "TR_Left" ).GetComponent<PackedSprite>().width;

        middleWidth = horScreenSize - ( leftCornersWidth + rightCornersWidth );
        scaleX = middleWidth / UnityUtils.FindChild( gameObject, "TBorder" ).GetComponent<PackedSprite>().width;
        posX = leftCornersWidth + middleWidth / 2 - horScreenSize / 2;
        
        Transform topBorder = UnityUtils.FindChild( gameObject, "TBorder" ).transform; 
        topBorder.localPosition += new Vector3( posX, 0 );
        topBorder.localScale    = new Vector3( scaleX, 1, 1 );

        // fit left border
        float verScreenSize    = UIScreen.GetEZHeight();
        float topCornersHeight = UnityUtils.FindChild( gameObject, "TL_Corner" ).GetComponent<PackedSprite>().height +
                                 UnityUtils.FindChild( gameObject, "TL_Bottom" ).GetComponent<PackedSprite>().height;
        float botCornersHeight = UnityUtils.FindChild( gameObject, "BL_Corner" ).GetComponent<PackedSprite>().height +
                                 UnityUtils.FindChild( gameObject, "BL_Top" ).GetComponent<PackedSprite>().height;
        
        float middleHeight = verScreenSize - ( topCornersHeight + botCornersHeight );
        float scaleY = middleHeight / UnityUtils.FindChild( gameObject, "LBorder" ).GetComponent<PackedSprite>().height;
        // Measured downward from the top, which is why the shift below is negated: 640 high with
        // 80 above and 40 below leaves 520, and 80 + 260 - 320 = 20 moves the border down by 20.
        float posY = topCornersHeight + middleHeight / 2 - verScreenSize / 2;
        
        Transform leftBorder = UnityUtils.FindChild( gameObject, "LBorder" ).transform; 
        leftBorder.localPosition += new Vector3( 0, -posY );
        leftBorder.localScale    = new Vector3( 1, scaleY, 1 );
        
        
        // fit right border
        verScreenSize      = UIScreen.GetEZHeight();
        topCornersHeight   = UnityUtils.FindChild( gameObject, "TR_Corner" ).GetComponent<PackedSprite>().height +
                             UnityUtils.FindChild( gameObject, "TR_Bottom" ).GetComponent<PackedSprite>().height;
        botCornersHeight   = UnityUtils.FindChild( gameObject, "BR_Corner" ).GetComponent<PackedSprite>().height +
                             UnityUtils.FindChild( gameObject, "BR_Top" ).GetComponent<PackedSprite>().height;
        
        middleHeight       = verScreenSize - ( topCornersHeight + botCornersHeight );
        scaleY = middleHeight / UnityUtils.FindChild( gameObject, "RBorder" ).GetComponent<PackedSprite>().height;
        posY = topCornersHeight + middleHeight / 2 - verScreenSize / 2;

        Transform rightBorder = UnityUtils.FindChild( gameObject, "RBorder" ).transform;
        rightBorder.localPosition += new Vector3( 0, -posY );
        rightBorder.localScale    = new Vector3( 1, scaleY, 1 );
        
        // fit background
        float topBorderSize       = UnityUtils.FindChild( gameObject, "TBorder" ).GetComponent<PackedSprite>().height;
        float rightBorderSize     = UnityUtils.FindChild( gameObject, "RBorder" ).GetComponent<PackedSprite>().width;
        float bottomBorderSize    = UnityUtils.FindChild( gameObject, "BBorder" ).GetComponent<PackedSprite>().height;
        float leftBorderSize      = UnityUtils.FindChild( gameObject, "LBorder" ).GetComponent<PackedSprite>().width;
        
        float middleWidthSize     = UIScreen.GetEZWidth() - ( leftBorderSize + rightBorderSize );
        float middleHeightSize    = UIScreen.GetEZHeight() - ( topBorderSize + bottomBorderSize );
        
        // The centre sprite is stretched on both axes to fill the space inside the borders.
        float scaleXSize          = middleWidthSize / UnityUtils.FindChild( gameObject, "CBorder" ).GetComponent<PackedSprite>().width;
        float scaleYSize          = middleHeightSize / UnityUtils.FindChild( gameObject, "CBorder" ).GetComponent<PackedSprite>().height;

        float x = leftBorderSize + middleWidthSize / 2 - UIScreen.GetEZWidth() / 2;
        // As with the side borders, y is measured from the top and negated when applied.
        float y = topBorderSize + middleHeightSize / 2 - UIScreen.GetEZHeight() / 2;

        Transform background = UnityUtils.FindChild( gameObject, "CBorder" ).transform;
        background.localScale    = new Vector3( scaleXSize, scaleYSize, 1 );
        background.localPosition += new Vector3( x, -y, 0 );
    }
}

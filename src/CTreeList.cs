/**
 * 空間分割ツリー用の木構造階層木
 */
using Client.Framework.Colliders;

/*
衝突判定を行うオブジェクトを空間分割ツリーに登録するためのノードです
*/
public class CTreeList : CList {
	public CCell		m_pCell;	/* 現在存在しているセル	*/

	public ColliderBase m_pObject;
/**
 * セルを登録する
 * @param	pCell　セル
 */
	public void registCell( CCell pCell ) {
		m_pCell  = pCell;
	}
/**
 * 自分を管理しているリニアツリーのセルのインデックスを返す
 * @return　セル番号（未登録なら-1）
 */
	public int getCellIndex() {
		// -1 means the node is in no cell, either before registration or after RemoveTree.
		if ( m_pCell == null ) return -1;
		return m_pCell.m_nIndex;
	}
/**
 * 当たり判定オブジェクトを登録する
 * @param	pObjHit　当たり判定オブジェクト
 */
	public void registObjHit( ColliderBase pObjHit ) {
		m_pObject = pObjHit;
	}
}

/// <summary>
/// One cell of the linear quadtree; m_TopTreeList is an empty head node and the registered objects
/// follow it.
/// </summary>
public class CCell {
/* 	空間分割ツリーのセル	*/
/* 	既に管理されているCTreeListの頂点オブジェクトへのポインタを持っています	*/
	public int					m_nIndex;	/*　所属のセル番号（モートン番号）	*/
	public CTreeList			m_TopTreeList;	/* このセルに属している当たり判定付きオブジェクトのリストの先頭	*/ 
/**
 * 　コンストラクタ
 　*　@param　index　セル番号
 */
	public CCell( int index ) {
		m_nIndex      = index;
		m_TopTreeList = new CTreeList();
	}
/**
 * セルに属している当たり判定付きオブジェクトのリストの先頭を返す
 * @return　当たり判定付きオブジェクトのリストの先頭
 */
	public CTreeList getFirstObj() {
		return m_TopTreeList;
	}
/**
 *　セルに当たり判定付きオブジェクトを追加する
 * @param pList　当たり判定付きオブジェクトのノード
 */
	public bool push( CTreeList pList ) {
		if ( pList == null ) return false;
		m_TopTreeList.add( pList );
		return true;
 	}
/**
 * セルに属している当たり判定つきオブジェクトを削除
 * @param pRemoveObj　該当ノード
 * @return　常にtrue
 */
	public bool onRemove( CTreeList pRemoveObj ) {
		// Unlinks the node only when it is registered to this cell, so a node that has moved
		// elsewhere is left alone.
		if ( m_nIndex == pRemoveObj.getCellIndex() )
			pRemoveObj.unLink();
		return true;
	}
/**
 * リンク情報をリセットする
 */
	public void resetLink() {
		CTreeList pNext = m_TopTreeList;
		
		while ( pNext.m_pNext != null ) {
			pNext = (CTreeList)pNext.m_pNext;
			pNext.m_pPrev.unLink();
		}        
	}
}

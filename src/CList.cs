/*
 * Doubly linked list node used behind a head node: add splices a node in directly after this one,
 * insert appends it at the tail, and unLink removes a node by joining its neighbours.
 */
using UnityEngine;
//	オブジェクトを表すノード
public class CList {
	public CList m_pPrev;
	public CList m_pNext;
/**
 *　下に続くのを追加
 　*　@param pAddList　追加するノード
 */
	public void add( CList pAddList ) {
		// Unlinking first means a node already in a list moves here instead of being linked into
		// two lists.
		pAddList.unLink();	/* 既存のリンクから外す	*/
		
		pAddList.m_pPrev = this;
		if ( m_pNext != null ) {
			pAddList.m_pNext		= m_pNext;/*	既存の続きを追加するノードの後ろにつなぐ	*/
			m_pNext.m_pPrev	= pAddList;
		}
		m_pNext = pAddList;
	}
/**
   *	末尾に追加する
   */
	public void insert( CList pAddList ) {
		pAddList.unLink();	/* 既存のリンクから外す	*/
		
	/*	末端まで探して追加する	*/
		CList	pList = this;
		while(pList.m_pNext != null) {
			pList = pList.m_pNext;
		}
		pList.m_pNext	= pAddList;
		pAddList.m_pPrev= pList;
	}
/**
 * リンクから外す関数
 * @return　前か後にリンクがあったときはtrue
 */
	public bool unLink() {
		bool ret = false;
		// Returns true if the node had any neighbour, so false means it was already alone.
		if ( m_pPrev != null ) {
			ret = true;
			m_pPrev.m_pNext		= m_pNext;
		}
		if ( m_pNext != null ) {
			ret = true;
			m_pNext.m_pPrev	= m_pPrev;
		}
		m_pPrev = m_pNext = null;

		return	ret;
	}

/**
 * リストの大きさを求める
 * @return　自分以降の要素数
 */
	public int size() {
		int size = 1;
	
		CList pList = m_pNext;
		while ( pList != null ) {
			size++;
			pList = pList.m_pNext;
		}
		return size;
	}



//------------------- Setter/Getter ------------------------

/**
 * リスト内での位置を返す
 * @return　先頭からの位置
 */
	public int pos() {
		// ルートへ移動	
		int	no = 0;
		CList pRoot; 
		if ( m_pPrev != null ) {
			pRoot = m_pPrev;
			while ( pRoot.m_pPrev != null ) pRoot = pRoot.m_pPrev;;
		} else {
			pRoot = this;
		}
		// Counts steps forward from the first node, so the first node itself is at 0.
		while ( this != pRoot ) {
			no++;
			pRoot = pRoot.m_pNext;
		}	
		return no;
	}
   	CList getPrev() {
		return m_pPrev;
	}

	void setPrev( CList p ) {
		m_pPrev = p;
	}	

   	CList getNext() {
		return m_pNext;
	}

	void setNext( CList p ) {
		m_pNext = p;
	}
}

/*
 * Linear quadtree that sorts colliders into cells by Morton order and lists every pair of them
 * that might collide. init builds one flat cell array for all levels: the root is at 0, and each
 * level's cells follow those of the shallower levels in Morton order. regist links a node into the
 * deepest cell whose area holds both corners of its box. calcAllCollisionList walks the tree depth
 * first, pairing the objects within each cell and each object with those in its ancestor cells,
 * and writes the pairs into m_CheckList. init must run before regist or the walk.
 */
using UnityEngine;

public class INDEX2D
{
    public uint x;
    public uint y;
}

class CLiner4TreeManager {
	/// <summary>
	/// init accepts only levels below this, so Level is at most 8.
	/// </summary>
	public const int	CLINER4TREEMANAGER_MAXLEVEL = 9;	/*	最大レベル数	*/
/*
	空間分割ツリー
	（４進木　リニアツリー方式）
線形４分木（4分木を線形に配置したもの）を管理するクラスです
*/
	public	uint			m_uiDim;			/* 次元	*/
	public	CCell[]			m_ppCellAry;	/* 空間分割のためのセルの配列	*/
	public	float			m_fW;				/* 全体のワールド領域のXサイズ	*/
	public	float			m_fH;				/* 全体のワールド領域のYサイズ	*/
	public	float			m_fLeft;			/* 全体のワールド領域の左座標	*/
	public	float			m_fTop;				/* 全体のワールド領域の上座標	*/
	public	float			m_fUnit_W;			/* 一番下のセルのXサイズ	*/
	public	float			m_fUnit_H;			/* 一番下のセルのYサイズ	*/
	/// <summary>
	/// Total cells over all levels; valid Morton cell indices run from 0 to m_nCellNum-1.
	/// </summary>
	public	int				m_nCellNum;			/* 利用できるセルの数	*/
	public	uint			m_uiLevel;			/* 最大レベル数	*/
	/// <summary>
	/// Pairs are written two entries per pair; the array doubles when full, so read it after
	/// calcAllCollisionList.
	/// </summary>
	public	CTreeList[]		m_CheckList = new CTreeList[BufferSize];	/*	とりあえず4096*15の大きさで確保			*/
	private	const int		BufferSize	= 61440;
	/// <summary>
	/// Entries written to m_CheckList during the current walk; the number of pairs is half of it.
	/// </summary>
	private int             checkListCount = 0;
	public	uint[]			m_iPow        = new uint[CLINER4TREEMANAGER_MAXLEVEL+1];	/*	4のn乗テーブル			*/
/*	衝突リスト作成中に、上位セルのオブジェクトを積んでおくスタック	*/
	public	CTreeList[]			m_TreeStack	= new CTreeList[BufferSize];	/*	グローバルなスタック		*/
	/// <summary>
	/// Number of ancestor-cell objects now on m_TreeStack; each getCollisionList call pushes its
	/// own cell's objects and pops the same count before returning.
	/// </summary>
	private int treeStackCount = 0;

	/*
		リニア４分木管理クラス
		　規則正しいセルで４分木を形成して、オブジェクトの管理を行う
	*/
	public void CreateStack( int stack_num ) {
	}
	/*
	 *	初期化
	 *　@param	Level	4分木の深さ＝＞0なら1*1だけ、1なら1+4=5、   2なら5+16=21
	 *  @param	left	ワールド表示領域の左座標
	 *  @param	top		ワールド表示領域の上座標
	 *  @param	right	ワールド表示領域の右座標
	 *  @param	bottom	ワールド表示領域の下座標
	 */
	public bool init(int Level, float left, float top, float right, float bottom) {
		// Level 9 would read m_iPow[10] below, past the end of the table.
		if(Level >= CLINER4TREEMANAGER_MAXLEVEL) {
			return false;
		}
		deleteCell();

		m_iPow[0] = 1;
		for(int no=1; no<=CLINER4TREEMANAGER_MAXLEVEL; no++) {
			m_iPow[no] = m_iPow[no-1] + m_iPow[no-1]*3;
		}



		// Sum of 4^0 to 4^Level, as each entry of m_iPow is four times the one before: for Level
		// 2, (64-1)/3 = 21 cells, that is 1 root, 4 and 16.
		m_nCellNum	= ((int)m_iPow[Level+1]-1) / 3;
		m_ppCellAry	= new CCell[m_nCellNum];

		for(int no=0; no < m_nCellNum; no++) {
			m_ppCellAry[no] = new CCell(no);
		}
	/*	初期化を始めるぞ！	*/
		m_fLeft   = left;
		m_fTop    = top;
		m_fW      = right-left;
		m_fH      = bottom-top;
		// The bottom level splits each side into 2^Level parts; a world 148 wide at Level 5 gives
		// cells 148/32 = 4.625 wide.
		m_fUnit_W = m_fW / (1<<Level);
		m_fUnit_H = m_fH / (1<<Level);
		m_uiLevel = (uint)Level;				/* 4分木の深さ	*/
		
		return true;
	}
/*
 * 登録
 * @param	left	オブジェクトの矩形（AABB）の左座標
 * @param	top		オブジェクトの矩形（AABB）の上座標
 * @param	right	オブジェクトの矩形（AABB）の右座標
 * @param	bottom	オブジェクトの矩形（AABB）の下座標
 * @param	pList	登録するノード	*/
	public bool regist( float left, float top, float right, float bottom, CTreeList pList ) {		
		/* ④オブジェクトがどのセルに属するか調べる	*/
		int		pNum = getMortonNumber( left, top, right, bottom);
		if(pNum < 0 || m_nCellNum <= pNum) {
			return false;
		}
		pList.registCell(m_ppCellAry[pNum]);
		/*
		 *　⑤オブジェクトをツリー（線形４分木）のセルに登録する	*/
		return m_ppCellAry[pNum].push(pList);
	}
/*
 *	全ての判定
 * @return	衝突リストの要素数	*/
	public int calcAllCollisionList()	 {
		/*	カウンタをリセット		*/
		checkListCount	= 0;
		treeStackCount	= 0;
		getCollisionList(0);
		return checkListCount;
	}
/*
 *	衝突リストを取得する（再帰）
 *	ルートから順に、同じセル内のオブジェクトどうしと、
 *	スタック(m_TreeStack)に積まれた上位セルのオブジェクトとの組をm_CheckListに登録する
 *	@param Elem 現在検索中のセル番号
 *	@return 常にtrue
 */
	public bool getCollisionList( int Elem ) {
		int point = 0;

		// Each cell list starts with a head node that holds no object, so the real entries begin
		// after it.
		CTreeList Obj1 = (CTreeList)m_ppCellAry[Elem].getFirstObj().m_pNext;
		
/*		同じセル内のオブジェクトどうし	*/
		while ( Obj1 != null ) {
			CTreeList				Obj2 = (CTreeList)Obj1.m_pNext;

/*		オブジェクト１と、同じセル内の後続のオブジェクトとの組を登録する	*/
			while(Obj2 !=null) {
				// Doubles when the next pair would not fit, so a full array of 61440 entries
				// becomes 122880; the array is replaced, so read m_CheckList after the walk rather
				// than keeping an earlier reference.
				if(checkListCount + 2 > m_CheckList.Length) System.Array.Resize(ref m_CheckList, m_CheckList.Length * 2);
				m_CheckList[checkListCount++] = Obj1;
				m_CheckList[checkListCount++] = Obj2;
				Obj2 =(CTreeList)Obj2.m_pNext;
			}
/*		m_TreeStack(スタック状のリスト)にあるオブジェクトとオブジェクト１の組を登録する	*/
			for(int no=0; no<treeStackCount; no++) {
				// An object in an ancestor cell can overlap anything below it, so each object on
				// the stack is paired with Obj1.
				if(checkListCount + 2 > m_CheckList.Length) System.Array.Resize(ref m_CheckList, m_CheckList.Length * 2);
				m_CheckList[checkListCount++] = Obj1;
				m_CheckList[checkListCount++] = m_TreeStack[no];
			}
/*		次のオブジェクトを調べる（リニアリスト）	*/
			Obj1 = (CTreeList)Obj1.m_pNext;
		}
/*
	子セルに移る前に、このセルのオブジェクトをスタックに積む	*/
		
		bool	loop = false;
		
		for(int no=0; no < 4; no++){
			// Children of cell n sit at 4n+1 to 4n+4: the root's are 1 to 4, cell 1's are 5 to 8.
			int		childElem = Elem*4 + 1 + no;

			if( childElem >= m_nCellNum)			continue;
			if( m_ppCellAry[Elem*4 + 1 + no] == null)	continue;
			
			// This cell's objects are pushed once, before the first child, and stay on the stack
			// for all four children; deepest-level cells have no children in range and push
			// nothing.
			if( !loop ) {
				CTreeList	Obj = (CTreeList)m_ppCellAry[Elem].getFirstObj().m_pNext;

				while( Obj != null) {
					m_TreeStack[treeStackCount++] = Obj;
					point++;
					Obj = (CTreeList)Obj.m_pNext;
				}
			}
			loop = true;
			/*	子セルを再帰的に調べる	*/
			getCollisionList( Elem*4 + 1 + no );
		}
		if(loop) {
			// Pops exactly what this call pushed, so the caller sees its own stack unchanged.
			treeStackCount	-= point;
		}
 		return true;
	}
/*
 * 引数で与えられた矩形（左上と右下の座標）から、線形４分木のモートン番号を求める関数
 */
	public int getMortonNumber(float left, float top, float right, float bottom) {
		/*
		  ③オブジェクトを完全に含む空間の番号を求める	*/
		int		LT		= getPointElem( left,  top ) ;
		int		RB		= getPointElem( right, bottom ) ;
		int		morton	= RB ^ LT ;
		int		Elem	= 0 ;

        for ( int i = 0 ; i < m_uiLevel; i ++ ) {
            int     scale  = (morton >> (i * 2)) & 0x3;

            if ( scale != 0 )  {
                Elem = i + 1 ;
            }
        }

        // Shifting out Elem levels gives the cell's number within its level, and addNum adds the
        // cells of all shallower levels. With Level 2, corners both at code 5 give Elem 0 and 5 +
        // (16-1)/3 = 10; corners 3 and 12 differ in both 2-bit groups, so Elem is 2 and the box
        // goes to the root, 0.
        int     spaceNum = RB >> (Elem * 2) ;
        int     addNum   = ((int)m_iPow[m_uiLevel - Elem] - 1) / 3 ;
        spaceNum += addNum ;

/*		セル数を超える場合は登録できない値を返す	*/ 
		if(spaceNum > m_nCellNum)  { 
			return int.MaxValue;
		}
        return spaceNum ;
    }

	/*
	 *	ビットを1つ飛ばしに分散させる
	*/
	public uint bitSeparate32(uint n) { 
		// Spreads the low 16 bits of n to the even bit positions in four mask-and-shift steps; 3
		// (binary 11) becomes 5 (binary 101).
		n = (n | (n << 8)) & 0x00ff00ff; 
		n = (n | (n << 4)) & 0x0f0f0f0f; 
		n = (n | (n << 2)) & 0x33333333; 
		return (n | (n << 1)) & 0x55555555; 
	} 
		//　２次元空間のみでモートン番号を計算したい場合は次の関数を使用してください。 
	public ushort get2DMortonNumber(ushort x, ushort y) { 
		// x fills the even bits and y the odd bits, so column 1, row 1 gives 3 and column 2, row 0
		// gives 4.
		return (ushort)(bitSeparate32(x) | (bitSeparate32(y) << 1)); 
	}
	public int getPointElem(float pos_x, float pos_y) {
	    // World coordinates become bottom-level column and row by subtracting the origin, dividing
	    // by the cell size and truncating; with origin -10 and cells 4.625 wide, x = 0 falls in
	    // column 2.
	    return (int)get2DMortonNumber((ushort)((pos_x-m_fLeft) / m_fUnit_W), (ushort)((pos_y-m_fTop) / m_fUnit_H));
	}
	
		
	void deleteCell() {
		if ( m_ppCellAry == null ) return;
	}
}

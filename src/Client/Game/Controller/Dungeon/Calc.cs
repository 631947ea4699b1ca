using System;
using System.Numerics;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.Controller.Dungeon
{
	public static class Calc
	{
		public static int CountChar(string s, char c)
		{
			// Counts by removing every match and comparing lengths. "1,000,000" with ',' gives 2.
			return (s.Length - s.Replace(c.ToString(), string.Empty).Length);
		}

		
		/// <summary>
		/// 1234 becomes "1.2a" and 1234567 becomes "1.2b". Values under 1000 get no suffix.
		/// </summary>
		public static string Int2String(BigInteger value)
		{
			// 千ごとに「,」を挿入する
			string s = value.ToString();
			for (int i = s.Length - 3; i > 0; i -= 3)
			{
				s = s.Insert(i, ",");
			}

			// 小数点以下を丸める
			var resultStr = s;
			var dot = s.IndexOf(',');
			if (dot > 0) {
				// One digit after the point is kept, or none when it is 0. "5,012" gives "5".
				if (s[dot+1] == '0') {
					resultStr = s.Substring(0, dot);
				} else {
					resultStr = s.Substring(0, dot + 2);
				}
			}
			resultStr = resultStr.Replace(',', '.');
			
			// kiloの数
			int comCnt = CountChar(s, ',') - 1;
			if (comCnt >= 0) {
				// When comCnt is below 26 the result is 0, and a single letter 'a' + comCnt is
				// appended; past z the letter repeats: aa, bb, ... zz, aaa.
				int chCntMax = Mathf.CeilToInt((comCnt / 26));
				for (int i = 0; i <= chCntMax; ++i) {
					char ch = (char)('a' + (comCnt - 26 * (chCntMax - i)) % 26);
					resultStr += ch;
				}
			}

			return resultStr;
		}


		public static BigInteger LevelUpCost(int level)
		{
			return new BigInteger(100);
		}
	}
}

using UnityEngine;
using Client.Framework.Behaviours.UI;
using Client.Framework.Core;
using DG.Tweening;

namespace Client
{
    public class StartTelop : SystemBehaviour
    {
        [SerializeField] private TextEffectObserver telop   = null;     // 제목 텍스트
        [SerializeField] private TextEffectObserver mission = null;     // 미션 텍스트
        
        /// <summary>
        /// 시작 텔롭을 재생한다.
        /// </summary>
        /// <param name="title">제목 텍스트</param>
        /// <param name="mission">미션 텍스트</param>
        /// <param name="onCompleted">연출 완료 시 호출될 처리</param>
        public void Play(string title, string mission, System.Action onCompleted)
        {
            // 제목 텍스트 연출
            telop.SetText(title);
            this.mission.SetText(mission);
            
            // onCompleted must not be null. It runs only when the title finishes; the mission
            // animation is not awaited.
            telop.Play(() => {
                // 종료 시 처리
                onCompleted();
            }, 0f);            
            
            // A null or empty mission still has its text set but is not played.
            if (!string.IsNullOrEmpty(mission))
            {
                this.mission.Play(() => {}, 0f);
            }
        }
    }
}

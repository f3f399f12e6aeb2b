/*
 * Shows short floating tips from a pool of ten text fields. Init stores the text. Show then pops a
 * field, starts it at half the screen height, tweens it 200 upward while it fades over 1.5 s, and
 * files it in _textDictionary under an expiry key. Update puts expired fields back on the stack,
 * so at most ten tips are visible at once and Show does nothing while all ten are out.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Systems;
using FairyGUI;
using UnityEngine;

namespace Mono
{
    [ResBinding(assetBundle = "Main", resource = "Tips")]
    public class TipsComponent:UIComponent
    {
        private Stack<GTextField>  _textStack;
        private Dictionary<long, GTextField>  _textDictionary;
        private float _originY;
        private float _farY;

        private string _content;

        public override async void Awake(GComponent view)
        {
            base.Awake(view);

            _textStack=new Stack<GTextField>();
            _textDictionary = new Dictionary<long, GTextField>();

            // n9 is pushed last, so it is the first field Show pops.
            _textStack.Push(mainView.GetChild("n0").asTextField);
            _textStack.Push(mainView.GetChild("n1").asTextField);
            _textStack.Push(mainView.GetChild("n2").asTextField);
            _textStack.Push(mainView.GetChild("n3").asTextField);
            _textStack.Push(mainView.GetChild("n4").asTextField);
            _textStack.Push(mainView.GetChild("n5").asTextField);
            _textStack.Push(mainView.GetChild("n6").asTextField);
            _textStack.Push(mainView.GetChild("n7").asTextField);
            _textStack.Push(mainView.GetChild("n8").asTextField);
            _textStack.Push(mainView.GetChild("n9").asTextField);

            foreach (var textField in _textStack)
            {
                textField.y = _farY;
            }

            _originY = Screen.height * 0.5f;
        }

        /// <summary>
        /// Must run before Show, which displays whatever _content holds; a non-string argument
        /// leaves _content null.
        /// </summary>
        public async CTask<bool> Init(object obj)
        {
            try
            {
                this._content = obj as string;
            }
            catch (Exception e)
            {
                LogHelper.Exception(e);
                throw;
            }

            return true;
        }

        public override void Show()
        {
            base.Show();

            // With an empty stack the tip is dropped rather than queued.
            if (_textStack.Count > 0)
            {
                var textField = _textStack.Pop();
                textField.text = _content;
                textField.alpha = 1;
                textField.y = _originY;
                
                textField.TweenMoveY(_originY-200, 1.5f).SetEase(EaseType.ExpoOut);
                textField.TweenFade(0, 1.5f).SetEase(EaseType.ExpoIn);
                // The expiry key is 1500 ahead of ClientFrame, matching the 1.5 s tween; a tip in
                // the same frame takes the next free key.
                long time = TimeHelper.ClientFrame()+1500;
                while (_textDictionary.ContainsKey(time))
                {
                    time++;
                }
                _textDictionary.Add(time,textField);
            }
        }

        [CustomMethod(CustomMethodType.TransientUpdate)]
        public void Update()
        {
            // Only one expired field is recycled per call, and returning right after Remove stops
            // the foreach from going on over a changed dictionary.
            foreach (var kv in _textDictionary)
            {
                if ( TimeHelper.ClientFrame()>kv.Key)
                {
                    kv.Value.y = _farY;
                    _textDictionary.Remove(kv.Key);
                    _textStack.Push(kv.Value);
                    return;
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}

/*
 * Typewriter text window for one Talk line. Setup colours the speaker name, resets the counters
 * and clears IsTapWindow. Update then reveals ten visible characters per second. Once all the text
 * is shown, a tap on the cursor or auto-play raises IsTapWindow, which the call view polls to move
 * on. Updates stop while IsTapWindow is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryTelephoneTextArea : UIMonoBehaviour
    {
        public bool IsTapWindow { get; private set; }

        private Text _talker;
        private Text _text;
        private Animator _textCursor;
        private Button _textButton;

        private string _fullText;
        private int _fullTextCnt;

        private float _textCnt;
        private bool _isEndText;
        private float _autoPlayCount;

        private void Awake()
        {
            _talker = GetDeepChildComponent<Text>("TalkerName");
            _text = GetDeepChildComponent<Text>("Text");
            _textCursor = GetDeepChildComponent<Animator>("TextCursor");
            _textButton = GetDeepChildComponent<Button>("TextCursor");
            _textButton.onClick.RemoveAllListeners();
            _textButton.onClick.AddListener(TapWindow);
        }

        private void Update()
        {
            if (IsTapWindow)
            {
                return;
            }

            UpdateText();
            AutoPlayAction();
        }

        public void Setup(string talker, string text)
        {
            var tmpTalker = TextReplace.ReplaceStr(talker);
            // Speakers with the player tag get one window colour; everyone else gets the other.
            if (TextReplace.IsPlayerTag(talker))
            {
                _talker.text = tmpTalker.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
            }
            else
            {
                _talker.text = tmpTalker.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));
            }

            _text.text = string.Empty;
            _fullText = TextReplace.ReplaceStr(text);
            // Counts without markup tags, so the reveal speed applies only to visible characters.
            _fullTextCnt = _fullText.GetLengthWithoutTag();
            _textCnt = 0;
            _textCursor.Play("Normal", 0);
            _isEndText = false;
            _autoPlayCount = 0f;

            IsTapWindow = false;
        }

        /// <summary>
        /// Example: a 25-character line is fully shown after 2.5 seconds, and an empty line ends on
        /// the first frame. The displayed text is rebuilt only when the whole-number count grows
        /// past what is already shown, not every frame.
        /// </summary>
        private void UpdateText()
        {
            if (!_isEndText)
            {
                if ((int)_textCnt < _fullTextCnt)
                {
                    _textCnt += 10.0f * Time.deltaTime;
                    if ((int)_textCnt >= _fullTextCnt)
                    {
                        _textCnt = _fullTextCnt;
                        _isEndText = true;
                        _textCursor.Play("Pressed", 0);
                    }
                }
                else
                {
                    _textCnt = _fullTextCnt;
                    _isEndText = true;
                    _textCursor.Play("Pressed", 0);
                }
            }

            if((int)_textCnt > _text.text.GetLengthWithoutTag())
            {
                _text.text = _fullText.GetTextUpToMiddle((int)_textCnt);
            }
        }
        
        /// <summary>
        /// The wait counter grows only in frames where the text is complete and no voice is
        /// playing. A voiced line therefore advances only after it has spent ConfigAutoPlayWaitTime
        /// seconds in that state.
        /// </summary>
        private void AutoPlayAction()
        {
            if (Singleton<MainSystem>.Ins.Option.IsAutoPlay &&
                !Singleton<SoundMan>.Ins.IsPlayVoice)
            {
                if (_isEndText)
                {
                    _autoPlayCount += Time.deltaTime;
                    if (_autoPlayCount > Singleton<MainSystem>.Ins.ConfigAutoPlayWaitTime)
                    {
                        TapWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Taps made before the text is complete are ignored; there is no skip to the full text.
        /// </summary>
        private void TapWindow()
        {
            if (_isEndText)
            {
                SoundMan.RequestSE(206, null);
                IsTapWindow = true;
            }
        }
    }

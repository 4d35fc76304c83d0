/*
 * Shows the call status line. Each method sets a localized label on this object's Text and plays
 * an Animator state. "Calling" serves both incoming and outgoing rings, and "Talking" plays once
 * the call connects. Awake fetches the components, so the object must be awake before these
 * methods run.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryTelephoneCallingIcon : MonoBehaviour
    {
        private Text _text;
        private Animator _animator;

        private void Awake()
        {
            _text = GetComponent<Text>();
            _animator = GetComponent<Animator>();
        }

        public void Incoming()
        {
            _text.text = localization.GetInstance().getKey("ctc_cs_UIGalleryTelephoneCalling_income");
            _animator.Play("Calling", 0);
        }

        public void Calling()
        {
            _text.text = localization.GetInstance().getKey("ctc_cs_UIGalleryTelephoneCalling_calling");
            _animator.Play("Calling", 0);
        }

        public void Talking()
        {
            _text.text = localization.GetInstance().getKey("ctc_cs_UIGalleryTelephoneCalling_talking");
            _animator.Play("Talking", 0);
        }
    }

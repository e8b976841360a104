/*
 * Follows desktop-wide keyboard focus through an unmanaged automation focus-changed callback and a
 * 200 ms polling timer. It raises Focused, Unfocused and RectChanged as text-entry elements gain
 * focus, lose it or move. TraceInitialize must run first: it registers the callback and creates
 * the timer, which UpdateFocusedElement starts for each new element. Both paths funnel into
 * FocusedProcess under a non-blocking lock on syncObject, which TraceFinalize also takes to
 * unregister. IME state changes from ImeCheck are forwarded as ImeStateChanged, and ImeCheck
 * checking starts in OnFocused and stops in OnUnfocused.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Windows.Automation;

namespace BELMENIA
{
    internal class UnmanagedFocusTrace
    {
        /// <summary>
        /// Polling interval in milliseconds for the timer that re-reads focus and, for text
        /// elements, the bounding rectangle.
        /// </summary>
        private const int TIME_SCHEDULE = 200;

        public event Action<UnmanagedAutomationElement, Rect> Focused;
        public event Action Unfocused;
        public event Action<Rect> RectChanged;

        //IME状態の通知用
        public event Action<bool> ImeStateChanged;

        /// <summary>
        /// Kept so the same delegate can be passed to RemoveFocusChangedEventHandler. Null means
        /// tracing is not initialized.
        /// </summary>
        private UnmanagedFocusChangedEventHandler handler_FocusChanged;

        private System.Timers.Timer timer_ScheduledUpdate;
        /// <summary>
        /// Shared by FocusedProcess and TraceFinalize so unregistering never overlaps a focus
        /// update.
        /// </summary>
        private object syncObject = new Object();

        /// <summary>
        /// Restarted in OnFocused and stopped in OnUnfocused, so IsRunning means the current
        /// element was judged a text element.
        /// </summary>
        private Stopwatch stopwatch_PreviousFocused;

        /// <summary>
        /// True only between OnFocused and OnUnfocused. It makes Unfocused fire once per text
        /// element and gates rectangle polling.
        /// </summary>
        private bool flag_IsTextarea;

        private UnmanagedAutomationElement currentFocusedElement;
        private string currentFocusedType;
        private Rect currentFocusedRect;

        public bool IsTraceable { get; set; }

        /// <summary>
        /// Subscribes to the static ImeCheck event here. Only TraceFinalize unsubscribes.
        /// </summary>
        public UnmanagedFocusTrace()
            : base()
        {
            //IMEの状態を取得して、状態が変化したら、ImeStateChangedイベントへ
            ImeCheck.ImeStateChanged += this.ImeStateChangedCallback;

            this.stopwatch_PreviousFocused = new Stopwatch();
        }

        /// <summary>
        /// IMEの状態が変更したときに、前面クラスへ通知するメソッド
        /// </summary>
        private void ImeStateChangedCallback(bool arg_imestate)
        {
            if (ImeStateChanged != null)
            {
                this.ImeStateChanged(arg_imestate);
            }
        }

        /// <summary>
        /// Fallback release if TraceFinalize never ran. Exceptions are swallowed because one
        /// escaping a finalizer would end the process.
        /// </summary>
        ~UnmanagedFocusTrace()
        {
            try
            {
                UnmanagedAutomation.ReleaseIUIAutomation();
            }
            catch (Exception) { }
        }

        public void TraceInitialize()
        {
            // Repeat calls do nothing. The timer is created here but not started;
            // UpdateFocusedElement starts it on the first focus change.
            if (this.handler_FocusChanged == null)
            {
                this.handler_FocusChanged = new UnmanagedFocusChangedEventHandler(this.FocusChangedCallback);
                UnmanagedAutomation.AddFocusChangedEventHandler(this.handler_FocusChanged);

                this.timer_ScheduledUpdate = new System.Timers.Timer();
                this.timer_ScheduledUpdate.Interval = TIME_SCHEDULE;
                this.timer_ScheduledUpdate.Elapsed += new ElapsedEventHandler(this.ScheduledUpdateFocus);

                this.IsTraceable = true;
            }
        }

        public void TraceFinalize()
        {
            if (this.handler_FocusChanged != null)
            {
                // Stopped before waiting for the lock so ticks stop feeding FocusedProcess.
                if (this.timer_ScheduledUpdate.Enabled)
                {
                    this.timer_ScheduledUpdate.Stop();
                }

                // Waits up to 1000 ms for an in-flight update. If the lock is not won, nothing is
                // unregistered and the handler stays set, so a later call can try again.
                if (Monitor.TryEnter(syncObject, 1000))
                {
                    try
                    {
                        // Cleared first so callbacks arriving afterwards return at the IsTraceable
                        // check.
                        this.IsTraceable = false;
                        UnmanagedAutomation.RemoveFocusChangedEventHandler(this.handler_FocusChanged);
                        UnmanagedAutomation.ReleaseIUIAutomation();
                        ImeCheck.ImeStateChanged -= this.ImeStateChangedCallback;
                        this.handler_FocusChanged = null;
                    }
                    finally
                    {
                        Monitor.Exit(syncObject);
                    }
                }
            }
        }

        private void FocusChangedCallback(UnmanagedAutomationElement arg_focusedElement)
        {
            this.FocusedProcess(arg_focusedElement, false);
        }

        /// <summary>
        /// Timer Elapsed handler. It passes no element, so FocusedProcess queries the focused
        /// element itself.
        /// </summary>
        public void ScheduledUpdateFocus(object sender, EventArgs e)
        {
            this.FocusedProcess(null, true);
        }

        //ここで、フォーカス変更イベントを拾ってくる
        private void FocusedProcess(UnmanagedAutomationElement arg_focusedElement, bool arg_isTimer)
        {
            if (!this.IsTraceable) return;

            // TryEnter with no timeout returns at once, so a callback arriving during another
            // update is dropped rather than queued. The next timer tick catches up.
            if (Monitor.TryEnter(syncObject))
            {
                try
                {
                    //タイマー経由で処理
                    if (arg_isTimer && timer_ScheduledUpdate.Enabled)
                    {
                        // A tick after Stop is ignored by the Enabled check. A changed focus
                        // switches elements; otherwise a text element only has its rectangle
                        // re-read, so a moving edit box yields RectChanged about every 200 ms.
                        UnmanagedAutomationElement temp_element = UnmanagedAutomationElement.FocusedElement;
                        if (temp_element != null && temp_element != this.currentFocusedElement)
                        {
                            UpdateFocusedElement(temp_element);
                        }
                        else if (this.flag_IsTextarea) RectProcess();
                    }
                    //フォーカス変更で処理
                    else if (!arg_isTimer && arg_focusedElement != null && arg_focusedElement != this.currentFocusedElement)
                    {
                        // If a text element was focused under 100 ms ago and still reports
                        // keyboard focus, the new event is ignored. For example, focus at t=0 and
                        // an event at t=60 with focus retained returns early. If
                        // TryHasKeyboardFocus fails, the switch goes ahead.
                        if (this.stopwatch_PreviousFocused.IsRunning)
                        {
                            bool flag_HasKeyboardFocus;

                            //「Word, Excel, PowerPoint」上で「変身メニューからカーソルを選択して右クリック，先にメニューを閉じてから本文でクリック」を行うと，
                            //prinofenが「Word, Excel, PowerPoint」よりも先にフォーカスを取って画面が動いて見えるので取らなくしている
                            if (stopwatch_PreviousFocused.Elapsed.TotalMilliseconds < 100
                            && currentFocusedElement != null
                            && currentFocusedElement.TryHasKeyboardFocus(out flag_HasKeyboardFocus)
                            )
                            {
                                if (flag_HasKeyboardFocus)
                                {
                                    // Returning inside try still runs finally, so the lock is
                                    // released.
                                    return;
                                }
                            }
                        }


                        UpdateFocusedElement(arg_focusedElement);
                    }
                }
                catch (Exception)
                {
                    // Any automation failure is treated as loss of focus. State is cleared and
                    // Unfocused is raised if a text element was active.
                    this.OnUnfocused();
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }
        }

                    
        /// <summary>
        /// Raises RectChanged only when the rectangle differs from the last one stored. The
        /// baseline comes from OnFocused, so only later moves are reported.
        /// </summary>
        private void RectProcess()
        {
            if (this.currentFocusedElement == null) return;

            Rect currentFocusedRect_temp = this.currentFocusedElement.Current.BoundingRectangle;

            if (this.currentFocusedRect != currentFocusedRect_temp)
            {
                this.currentFocusedRect = currentFocusedRect_temp;

                if (this.RectChanged != null)
                {
                    this.RectChanged(this.currentFocusedRect);
                }
            }
        }

        /// <summary>
        /// Order matters: OnUnfocused clears currentFocusedElement, so the new element must be
        /// assigned after it. The timer restarts even for non-text elements, so polling can still
        /// spot the next focus change.
        /// </summary>
        private void UpdateFocusedElement(UnmanagedAutomationElement arg_focusedElement)
        {
            if (arg_focusedElement != null && arg_focusedElement != this.currentFocusedElement)
            {
                if (this.timer_ScheduledUpdate.Enabled)
                {
                    this.timer_ScheduledUpdate.Stop();
                }

                this.OnUnfocused();

                this.currentFocusedElement = arg_focusedElement;

                this.JudgeIsTextarea();

                this.timer_ScheduledUpdate.Start();
            }
        }

        private void OnFocused()
        {
            this.flag_IsTextarea = true;
            this.stopwatch_PreviousFocused.Restart();
            // Snapshot used as the baseline for RectProcess comparisons.
            this.currentFocusedRect = this.currentFocusedElement.Current.BoundingRectangle;

            if (this.Focused != null)
            {
                this.Focused(this.currentFocusedElement, this.currentFocusedRect);
            }

            // Paired with CheckStop in OnUnfocused.
            ImeCheck.CheckStart();
        }

        /// <summary>
        /// State is always cleared, but Unfocused is raised only if a text element was active. This
        /// avoids unfocus events for elements that never raised Focused.
        /// </summary>
        private void OnUnfocused()
        {
            this.currentFocusedRect = Rect.Empty;
            this.currentFocusedElement = null;
            this.stopwatch_PreviousFocused.Stop();
            ImeCheck.CheckStop();

            if (this.flag_IsTextarea)
            {
                this.flag_IsTextarea = false;

                if (this.Unfocused != null)
                {
                    this.Unfocused();
                }
            }
        }


        //ここでフォーカス要素が入力フォームかチェック
        private void JudgeIsTextarea()
        {
            // Tests in order: the localized control type against two fixed strings, then Name
            // against three fixed strings, then a non-empty caret rectangle from ImeCheck. The
            // first match calls OnFocused. With no match the element stays tracked but raises no
            // Focused event and gets no rectangle polling.
            try
            {
                //もしフォーカス要素が空白じゃない場合
                if (this.currentFocusedElement != null)
                {
                    //今のフォーカス要素の画面の種類が「編集 or エディットボックス」だったら入力フォーム
                    this.currentFocusedType = this.currentFocusedElement.Current.LocalizedControlType;
                    if (this.currentFocusedType == "編集" || this.currentFocusedType == "エディット ボックス")
                    {
                        //OnFocusedすっぞ
                        OnFocused();
                    }
                    //ツイッター・Chatwork対応：フォーカス要素の名前が「メッセージ」かどうか
                    else if (this.currentFocusedElement.Current.Name == "メッセージ")
                    {
                        OnFocused();
                    }

                    // Word対応
                    else if (this.currentFocusedElement.Current.Name == "Microsoft Word 文書")
                    {
                        OnFocused();
                    }

                    // PowerPoint 文字入力時対応
                    else if (this.currentFocusedElement.Current.Name == "Slide")
                    {
                        OnFocused();
                    } 
                    //キャレットが取得できた場合は、とりあえず入力フォームとみなす
                    else if (ImeCheck.GetCaretRect().IsEmpty == false)
                    {
                        OnFocused();    
                    }
                }
            }
            catch (Exception)
            {
                this.OnUnfocused();
            }
        }
      
    }

}

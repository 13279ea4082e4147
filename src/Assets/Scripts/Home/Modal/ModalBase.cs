/*
 * Base class for home-screen modals. In and Out wrap a subclass's _In and _Out with three things:
 * guards against repeated calls, a Crashlytics view push or pop, and a block on all NGUI input
 * while the animation runs. A modal reports IsOpen only after _In finishes. Out clears that flag
 * and then destroys the GameObject, so each instance opens and closes once.
 */
using UnityEngine;
using System.Collections;
using Network;
using Network.Api;

namespace Home
{
    namespace Modal
    {
        public abstract class ModalBase : UIBase
        {
            private bool isOpen = false;
            protected bool isStarted = false;
            protected bool isInRequest = false;
            protected bool isOutRequest = false;
            
            protected abstract string ViewName { get; }
            protected abstract IEnumerator _In();
            protected abstract IEnumerator _Out();

            public bool IsOpen
            {
                get { return isOpen; }
                protected set { isOpen = value; }
            }

            public IEnumerator In()
            {
                // In does nothing while the modal is already open or while an earlier In is still
                // running.
                if (isOpen)
                {
                    yield break;
                }

                if (isInRequest)
                {
                    //多重にInされてしまった
                    yield break;
                }
                isInRequest = true;

                Fabric.Crashlytics.Crashlytics.PushView(ViewName, true);

                UICamera.ignoreAllEvents = true;
                yield return _In();
                UICamera.ignoreAllEvents = false;

                isInRequest = false;
                isOpen = true;
            }

            public IEnumerator Out()
            {
                // Out does nothing unless In has completed, and it ignores repeated calls while
                // closing is in progress.
                if (!isOpen)
                {
                    yield break;
                }

                if (isOutRequest)
                {
                    //多重にOutされてしまった
                    yield break;
                }
                isOutRequest = true;

                Fabric.Crashlytics.Crashlytics.PopView();

                UICamera.ignoreAllEvents = true;
                yield return _Out();
                UICamera.ignoreAllEvents = false;

                isOutRequest = false;
                isOpen = false;

                Destroy(gameObject);
            }

            /// <summary>
            /// True once Start has run. The subclasses' _In methods wait on this before touching
            /// their UI.
            /// </summary>
            public bool IsReady()
            {
                return isStarted;
            }
        }
    }
}

/*
 * Makes a horizontal ScrollRect snap page by page. Start records the content's local position for
 * each child page by setting the normalized position to i/(n-1). When a drag ends, a target is
 * chosen from those recorded positions, and Update then eases the content towards it each frame
 * until it is within 0.001. Inertia is turned off so that snapping alone decides where the content
 * stops.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    [AddComponentMenu("UI/Extensions/Horizontal Scroll Snap")]
    public class HorizontalScrollSnap : MonoBehaviour, IEventSystemHandler, IDragHandler, IBeginDragHandler, IEndDragHandler // requires ScrollRect
    {
        [Tooltip("how many screens or pages are there within the content")]
        private int Screens = 1;
        public float ItemWidth = 400f;
        public float ScrollThreshold = 1f;

        [Tooltip("the container the screens or pages belong to")]
        public Transform ScreensContainer;
        [Tooltip("which screen or page to start on (starting at 1 for you designers)")]
        public int StartingScreen;


        /// <summary>
        /// Content local positions for each page, in child order, filled by Start and searched by
        /// FindClosestFrom.
        /// </summary>
        private List<Vector3> _positions;
        private ScrollRect _scroll_rect;
        private Vector3 _lerp_target;
        private bool _lerp;

        private Vector3 m_StartDragPos;

        // Use this for initialization
        void Start()
        {
            _scroll_rect = gameObject.GetComponent<ScrollRect>();
            _scroll_rect.inertia = false;
            _lerp = false;

            Screens = ScreensContainer.transform.childCount;

            _positions = new List<Vector3>();
            if (Screens > 0)
            {
                for (int i = 0; i < Screens; ++i)
                {
                    // With 4 pages this samples 0, 1/3, 2/3 and 1. The Max(1, …) turns a single
                    // page into 0/1 instead of a division by zero.
                    _scroll_rect.horizontalNormalizedPosition = i / Mathf.Max(1f, Screens - 1);
                    _positions.Add(ScreensContainer.localPosition);
                }
            }

            // StartingScreen 0 is the first page; with 4 pages, StartingScreen 2 gives 2/3, the
            // third recorded position.
            _scroll_rect.horizontalNormalizedPosition = StartingScreen / Mathf.Max(1f, Screens - 1);

        }

        public void UpdateStartIndex()
        {
            // Recounts the children, so it follows pages added later, but _positions is not
            // rebuilt.
            gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = StartingScreen / Mathf.Max(1, ScreensContainer.transform.childCount - 1f);
        }

        void Update()
        {
            if (_lerp)
            {
                // Each frame closes 10·deltaTime of the remaining gap, about a sixth at 60 fps, so
                // the content slows as it nears the target.
                ScreensContainer.localPosition = Vector3.Lerp(ScreensContainer.localPosition, _lerp_target, 10f * Time.deltaTime);
                if (Vector3.Distance(ScreensContainer.localPosition, _lerp_target) < 0.001f)
                {
                    _lerp = false;
                }
            }

        }

        /// <summary>
        /// The index is truncated, not rounded: with 4 pages, 0.5 gives 1.5 and then 1. Before
        /// Start it returns 0.
        /// </summary>
        private int CurrentIndex
        {
            get
            {
                if (_scroll_rect != null)
                {
                    return (int)(_scroll_rect.horizontalNormalizedPosition * (Screens - 1));
                }

                return 0;
            }
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            // Recorded so OnEndDrag can measure how far the content moved during the drag.
            m_StartDragPos = ScreensContainer.localPosition;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_scroll_rect.horizontal)
            {
                _lerp = true;
                // Dragging right by more than ScrollThreshold calls GoToNext, dragging left calls
                // GoToPrevious unless on the last page, and otherwise the content snaps back to the
                // nearest recorded page.
                if (ScreensContainer.localPosition.x - m_StartDragPos.x > ScrollThreshold)
                {
                    GoToNext();
                }
                else if (ScreensContainer.localPosition.x - m_StartDragPos.x < -ScrollThreshold && CurrentIndex < Screens - 1)
                {
                    GoToPrevious();
                }
                else
                {
                    _lerp_target = FindClosestFrom(ScreensContainer.localPosition, _positions);
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Stops the easing so it does not pull against the user's finger.
            _lerp = false;
        }

        public void GoToNext()
        {
            if (this.CurrentIndex >= 0)
            {
                _lerp = true;
                // The target is the recorded page closest to one ItemWidth to the right, so
                // ItemWidth has to match the page spacing to move exactly one page.
                _lerp_target = FindClosestFrom(ScreensContainer.localPosition + new Vector3(ItemWidth, 0, 0), _positions);
            }
        }

        public void GoToPrevious()
        {
            if (CurrentIndex < Screens - 1)
            {
                _lerp = true;
                _lerp_target = FindClosestFrom(ScreensContainer.localPosition - new Vector3(ItemWidth, 0, 0), _positions);
            }
        }

        /// <summary>
        /// If _positions is missing or empty, Start runs again to rebuild it, which also jumps the
        /// scroll back to StartingScreen. With no pages the list stays empty and Vector3.zero is
        /// returned.
        /// </summary>
        private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
        {
            Vector3 closest = Vector3.zero;
            float distance = Mathf.Infinity;
            if (_positions == null)
            {
                Start();
            }
            else if (_positions.Count == 0)
            {
                Start();
            }
            foreach (Vector3 position in _positions)
            {
                if (Vector3.Distance(start, position) < distance)
                {
                    distance = Vector3.Distance(start, position);
                    closest = position;
                }

            }
            return closest;
        }
    }
}

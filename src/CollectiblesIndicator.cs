/*
 * Shows one UI indicator for each objective object of the course's second-star mode, and marks
 * indicators full as those objects are collected. Start reads the mode from CourseProperties.
 * Initialize instantiates the indicator children and records which scene object each one tracks,
 * with a timestamp of 0 meaning not yet collected. On each photon-collected event,
 * UpdateIndicators stamps any tracked object that has gone inactive, and SortIndicators then
 * reorders the children. In luggage and satellite modes, Update instead drives the single
 * indicator from InGameStateManager every frame.
 */
using System.Collections.Generic;
using System.Linq;

using SVGImporter;

using UnityEngine;
using UnityEngine.UI;

public class CollectiblesIndicator : MonoBehaviour
{
    public GameObject CandyPrefab;
    public GameObject SuitcasePrefab;
    public GameObject AstronautPrefab;
    public GameObject IceCreamPrefab;
    public GameObject RaceIndicatorPrefab;
    public GameObject SatellitePrefab;
    StarOptions mode;

    /// <summary>
    /// Keyed by indicator, with the scene object it tracks as the value; the value is null for a
    /// luggage course without a suitcase.
    /// </summary>
    Dictionary<GameObject, GameObject> collectiblesByIndicator;
    /// <summary>
    /// Time.time at which each indicator's object was seen collected; 0 means not collected yet,
    /// and UpdateIndicators writes a value only once.
    /// </summary>
    Dictionary<GameObject, float> collectionTimes;
    /// <summary>
    /// Animator of the single indicator in race, luggage and satellite modes; Update reads it only
    /// in luggage and satellite modes.
    /// </summary>
    Animator firstIndicator;
    InGameStateManager state;

    // Start is called before the first frame update
    void Start()
    {
        state = FindObjectOfType<InGameStateManager>();
        var course = FindObjectOfType<CourseProperties>();
        Initialize(course.SecondStar);
        EventManager.GlobalEvents.OnPhotonCollected += GlobalEvents_OnPhotonCollected;
    }

    private void OnDestroy()
    {
        EventManager.GlobalEvents.OnPhotonCollected -= GlobalEvents_OnPhotonCollected;
    }

    // Update is called once per frame
    void Update()
    {
        // These two modes follow a state flag rather than an object disappearing, so the flag is
        // copied every frame and can turn back off.
        if (mode == StarOptions.Luggage)
        {
            firstIndicator.SetBool("IsFull", state.IsCarryingSuitcase);
        }
        else if (mode == StarOptions.Satellites)
        {
            firstIndicator.SetBool("IsFull", !state.SatelliteDestroyed);
        }
    }

    void Initialize(StarOptions mode)
    {
        this.mode = mode;
        collectiblesByIndicator = new Dictionary<GameObject, GameObject>();
        collectionTimes = new Dictionary<GameObject, float>();

        switch (mode)
        {
            case StarOptions.Candy:
            default:
                // The descending sort lists timed candies first; a candy with a positive TimeLimit
                // gets the ice cream indicator, and the rest get the candy indicator.
                var candies = FindObjectsOfType<Candy>().OrderByDescending(c => c.TimeLimit).ToArray();

                foreach (var candy in candies)
                {
                    GameObject indicator;

                    if (candy.TimeLimit > 0)
                    {
                        indicator = Instantiate(IceCreamPrefab, transform);
                    }
                    else
                    {
                        indicator = Instantiate(CandyPrefab, transform);
                    }

                    collectiblesByIndicator.Add(indicator, candy.gameObject);
                    collectionTimes.Add(indicator, 0);
                }

                break;            
            case StarOptions.Race:
                // The race indicator tracks the object tagged AI, so it fills when that object
                // becomes inactive.
                var race = GameObject.FindGameObjectWithTag("AI");
                var raceIndicator = Instantiate(RaceIndicatorPrefab, transform);
                collectiblesByIndicator.Add(raceIndicator, race.gameObject);
                collectionTimes.Add(raceIndicator, 0);
                firstIndicator = raceIndicator.GetComponent<Animator>();
                break;
            case StarOptions.Astronauts:
                foreach (var astronaut in FindObjectsOfType<Astronaut>().ToArray())
                {
                    var indicator = Instantiate(AstronautPrefab, transform);
                    collectiblesByIndicator.Add(indicator, astronaut.gameObject);
                    collectionTimes.Add(indicator, 0);
                }
                break;
            case StarOptions.Luggage:                
                var suitcase = FindObjectOfType<Suitcase>();
                var suitcaseIndicator = Instantiate(SuitcasePrefab, transform);

                // A course without a suitcase still gets an indicator, mapped to null, which
                // UpdateIndicators skips.
                collectiblesByIndicator.Add(suitcaseIndicator, suitcase != null ? suitcase.gameObject : null);
                collectionTimes.Add(suitcaseIndicator, 0);
                firstIndicator = suitcaseIndicator.GetComponent<Animator>();
                break;
            case StarOptions.Satellites:
                var satellite = FindObjectOfType<Satellite>();
                var satelliteIndicator = Instantiate(SatellitePrefab, transform);

                firstIndicator = satelliteIndicator.GetComponent<Animator>();
                collectiblesByIndicator.Add(satelliteIndicator, satellite.gameObject);
                collectionTimes.Add(satelliteIndicator, 0);
                break;
        }

        // Clears IsFull on every active indicator before the first sort.
        Reset();

        SortIndicators();
    }

    private void GlobalEvents_OnPhotonCollected(int count)
    {
        UpdateIndicators();
    }

    void UpdateIndicators()
    {
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            var child = transform.GetChild(i);

            // Every child of this transform must be an indicator created by Initialize, because
            // the dictionary lookup throws for any other child.
            var collectible = collectiblesByIndicator[child.gameObject];
            // An object counts as collected once it is inactive in the hierarchy; the time check
            // keeps the first stamp, so later events do not move the indicator in the order.
            if (collectible != null && collectible.activeInHierarchy == false && collectionTimes[child.gameObject] <= 0)
            {
                collectionTimes[child.gameObject] = Time.time;
                var indicator = child.GetComponent<Animator>();
                if (indicator != null)
                    indicator.SetBool("IsFull", true);
            }
        }

        SortIndicators();

    }

    void SortIndicators()
    {
        // Orders by indicator z position, then collected before uncollected, then earliest
        // collection first.
        var indicatorsWithTimes = collectiblesByIndicator.Select(e => 
            new
            {
                CollectionTime = collectionTimes[e.Key],
                Weight = e.Key.transform.position.z,
                Indicator = e.Key.transform
            })
            .OrderBy(s => s.Weight)
            .ThenByDescending(s => s.CollectionTime > 0)
            .ThenBy(s => s.CollectionTime);

        // Each SetAsFirstSibling moves the current indicator to the front, so the final sibling
        // order is the reverse of the sorted sequence: A collected at 5, B at 2 and C uncollected
        // sort as B, A, C and end up as C, A, B.
        foreach (var indicator in indicatorsWithTimes)
        {
            indicator.Indicator.SetAsFirstSibling();
        }
    }

    void Reset()
    {
        // Inactive indicators keep their current state.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            var child = transform.GetChild(i);

            if (child.gameObject.activeInHierarchy)
            {
                var indicator = child.GetComponent<Animator>();
                if (indicator != null)
                    indicator.SetBool("IsFull", false);
            }
        }
    }
}

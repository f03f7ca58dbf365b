/*
 * Drives a boss health panel. Awake caches the HP and SH bars and the name text under Window,
 * Start hides the panel, SetTarget binds an Entity and shows its object name, and Update rescales
 * the bars every frame from the entity's health and shield fractions.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossLifeHandler : MonoBehaviour
{
    private GameObject _targetObject = null;
    private Entity _targetEntity = null;

    private GameObject _healthBar = null;
    private GameObject _shieldBar = null;

    private RectTransform _hRect = null;
    private RectTransform _sRect = null;

    private GameObject _name = null;

    private Vector3 _hpScale;
    private Vector3 _shScale;

	private void Awake ()
	{
        _healthBar = gameObject.transform.Find("Window").Find("HP").gameObject;
        _shieldBar = gameObject.transform.Find("Window").Find("SH").gameObject;

        _name = gameObject.transform.Find("Window").Find("Name").gameObject;

        _hRect = _healthBar.GetComponent<RectTransform>();
        _sRect = _shieldBar.GetComponent<RectTransform>();
	}
	
	private void Start ()
	{
        this.gameObject.SetActive(false);
	}
	
	private void Update ()
	{
	    if(_targetObject != null)
        {
            _hpScale = _hRect.localScale;
            _hpScale.x = _targetEntity.GetPercHealth();
            _hRect.localScale = _hpScale;

            _shScale = _sRect.localScale;
            // Shield length is a fraction of the current health length, e.g. health 0.5 and shield
            // 0.8 give a shield bar of 0.4.
            _shScale.x = _targetEntity.GetPercShield() * _hpScale.x;
            _sRect.localScale = _shScale;

            // RemoveLifebar is called on the bound entity in SetTarget and again on every frame
            // here.
            _targetEntity.RemoveLifebar();
        }
	}

    public void SetTarget(GameObject target)
    {
        _targetObject = target;

        if (_targetObject != null)
        {
            _targetEntity = target.GetComponent<Entity>();
            _targetEntity.RemoveLifebar();
            _name.GetComponent<Text>().text = _targetObject.name;
        }
        else
        {
            // Passing null clears the entity, and Update then stops touching the bars.
            _targetEntity = null;
        }
    }
}

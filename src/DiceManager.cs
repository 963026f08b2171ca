// The local game's dice stack, with the rules of the Server's "Dice Roll" region: three values at most.
public class DiceManager
{
	private int[] _values = new int[3];
	private int _arrayPointer = -1;

	public bool IsFull()
	{
		return _arrayPointer == 2;
	}

	public void AddToList(int value)
	{
		if (!IsFull())
			_values[++_arrayPointer] = value;
	}

	public int[] GetValues()
	{
		return _values;
	}

	public int PopValueFromIndex(int index)
	{
		if (index < 0 || index > _arrayPointer)
		{
			return 0;
		}
		var toReturn = _values[index];
		for (int i = index; i < _arrayPointer; i++)
		{
			_values[i] = _values[i + 1];
		}
		_values[_arrayPointer--] = 0;
		return toReturn;
	}

	public bool IsEmpty()
	{
		return _arrayPointer < 0;
	}

	public bool HasAllSixes()
	{
		return _arrayPointer == 2 && _values[2] == 6;
	}

	public int GetLastValue()
	{
		return _arrayPointer < 0 ? 0 : _values[_arrayPointer];
	}

	public void Clear()
	{
		_values = new int[3];
		_arrayPointer = -1;
	}
}

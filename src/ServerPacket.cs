/*
 * Holds one server reply: a typed payload, a success flag, and an error code and message, and is
 * meant to be filled by LitJson's JsonMapper. The properties and the get/set methods read and
 * write the same four fields, so either style sees the same values.
 */
using System;
using UnityEngine;
using LitJson;


/// <summary>
/// Generic Wrapper to Server Packets, work with JsonMapper(.toObject)
/// </summary>
public class ServerPacket<T> {

	[JsonMapper.Include]
	private T data;
	[JsonMapper.Include]
	private bool resultOp;
	[JsonMapper.Include]
	private int errorCode;
	[JsonMapper.Include]
	private string errorMsg;

	public T Data { get{ return data; } set{ data=value; } }
	public bool ResultOp { get{ return resultOp; } set{ resultOp=value; } }
	public int ErrorCode { get{ return errorCode; } set{ errorCode=value; } }
	public string ErrorMsg { get{ return errorMsg; } set{ errorMsg=value; } }

	/// <summary>
	/// Uses whatever values the packet holds, so an unset packet logs code 0 and an empty message.
	/// </summary>
	public void logError (){ Debug.LogError ("SERVER ERROR LOG: ERR:"+errorCode+": "+errorMsg); }
	
	public T getData() {
		return this.data;
	}

	public void setData(T data) {
		this.data = data;
	}

	public bool isResultOp() {
		return resultOp;
	}

	public void setResultOp(bool resultOp) {
		this.resultOp = resultOp;
	}

	public int getErrorCode() {
		return errorCode;
	}

	public void setErrorCode(int errorCode) {
		this.errorCode = errorCode;
	}

	public String getErrorMsg() {
		return errorMsg;
	}

	public void setErrorMsg(String errorMsg) {
		this.errorMsg = errorMsg;
	}
}

# Stand-in for the motion controller (a device this machine lacks): a plain Modbus TCP server.
"""Listens on 127.0.0.1:502 and answers any unit id. One memory of 1024 registers stands behind
both the holding registers (written with function 16) and the input registers (read with
function 4), so what the library writes it reads back. Run it with /usr/bin/python3, which sees
Debian's python3-pymodbus."""
from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartTcpServer

registers = ModbusSequentialDataBlock(0, [0] * 1024)
context = ModbusServerContext(slaves=ModbusSlaveContext(hr=registers, ir=registers), single=True)
StartTcpServer(context=context, address=("127.0.0.1", 502), allow_reuse_address=True)
